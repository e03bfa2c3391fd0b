// Stand-in for the host framework's CORE assembly, which can't be had here: only the members that
// the plug-in and its host call. CoreConnectionV8 stands in for the Core server and keeps its
// records in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CORE.Interfaces
{
    /// <summary>
    /// The host's logger.
    /// </summary>
    public interface ILogger
    {
        void LogError(string message);
        void LogError(Exception ex);
    }

    /// <summary>
    /// The client side of a synchronizer, as the host calls it through DataSynchronizer.DataAccess.
    /// </summary>
    public interface IClientAccess
    {
        RequestAndResponses.MessageResponse IsOnline();
        RequestAndResponses.MessageResponse SubmitNewOrder(Dictionary<string, dynamic> slimOrder, Dictionary<string, dynamic> fullOrder);
        System.Data.DataTable GetStaticDataFor(string category);
        void SetArchiveJournalRecord(string journalKey);
    }
}

namespace CORE.RequestAndResponses
{
    /// <summary>
    /// The outcome of a call: good or failed, with a message.
    /// </summary>
    public class MessageResponse
    {
        public bool IsGood { get; set; }
        public string Message { get; set; }

        public static MessageResponse IsSuccessful(string message = "")
        {
            return new MessageResponse { IsGood = true, Message = message };
        }

        public static MessageResponse HasFailed(string message)
        {
            return new MessageResponse { IsGood = false, Message = message };
        }
    }
}

namespace CORE.Support
{
    /// <summary>
    /// Stand-in for the connection to the Core server: records are kept in memory per repo, each
    /// under its Key member, as JSON, so a record read back is a copy and only an Upsert changes it.
    /// </summary>
    public class CoreConnectionV8
    {
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, string>> _repos = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Returns the record stored under key in repo, or null.
        /// </summary>
        public T Get<T>(string repo, string key) where T : class
        {
            var records = _repos.GetOrAdd(repo, _ => new ConcurrentDictionary<string, string>());
            return key != null && records.TryGetValue(key, out var json) ? JsonConvert.DeserializeObject<T>(json) : null;
        }

        /// <summary>
        /// Stores the record under its Key member, replacing any earlier one. The flag is the
        /// host's and the stand-in does not use it.
        /// </summary>
        public void Upsert<T>(string repo, T item, bool notifyClient)
        {
            var jo = JObject.FromObject(item);
            var records = _repos.GetOrAdd(repo, _ => new ConcurrentDictionary<string, string>());
            records[(string)jo["Key"]] = jo.ToString(Formatting.None);
        }
    }
}

namespace CORE.Synchronizing
{
    /// <summary>
    /// The host's synchronizer settings; the plug-in only keeps them.
    /// </summary>
    public class SynchronizerSettings
    {
    }

    /// <summary>
    /// One journal entry that the host hands back to the synchronizer.
    /// </summary>
    public class JournalIndex
    {
        public string CrudAction { get; set; }
        public string ItemKey { get; set; }
        public string ItemLocation { get; set; }
        public string JournalRecordKey { get; set; }
        public int Priority { get; set; }
        public string RepoName { get; set; }
    }

    /// <summary>
    /// What the host passes to DataSynchronizer.Setup.
    /// </summary>
    public class ClientSynchronizerSetup
    {
        public string AppId { get; set; }
        public SynchronizerSettings Settings { get; set; }
        public Support.CoreConnectionV8 CoreConnection { get; set; }
        public Interfaces.ILogger Logger { get; set; }
    }

    /// <summary>
    /// The host's report of a synchronizing run.
    /// </summary>
    public class SynchronizeProcessInfo
    {
    }
}

namespace CORE.Encryption
{
    /// <summary>
    /// Stand-in for the host's string encoding. Its real encoding is not known here, so the
    /// stand-in returns its input unchanged and settings hold the password as it is.
    /// </summary>
    public static class TK5Cryptography
    {
        public static string DecodeString(string value)
        {
            return value;
        }
    }
}

namespace CORE.Exceptions
{
    /// <summary>
    /// Thrown when the client side can't be reached.
    /// </summary>
    public class ClientOfflineException : Exception
    {
        public ClientOfflineException(string message) : base(message)
        {
        }

        public ClientOfflineException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
