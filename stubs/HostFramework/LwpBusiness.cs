// Stand-in for the host framework's LWP.Business assembly, which can't be had here: only the
// members that the plug-in and its host call. JSON hands on to Newtonsoft.Json.
using System;
using System.IO;

using Newtonsoft.Json;

namespace LWP.Business
{
    /// <summary>
    /// Reads and writes objects as JSON files.
    /// </summary>
    public static class JSON
    {
        public static T LoadFromFile<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }

        public static void DumpToFile(string path, object value)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(value, Formatting.Indented));
        }
    }
}

namespace LWP.Business.Enums
{
    public enum TestOrderStatus
    {
        New,
        Approved,
    }
}

namespace LWP.Business.Entity
{
    /// <summary>
    /// What the entities share: the Key that Core stores a record under, which the host sets, and
    /// the client's unique key that UpsertKey sets.
    /// </summary>
    public abstract class BusinessEntity
    {
        public string Key { get; set; }
        public string ClientUniqueKey { get; set; }

        public void UpsertKey(string clientId, string key)
        {
            ClientUniqueKey = clientId + "~" + key;
        }
    }

    public class TestOrderInfo : BusinessEntity
    {
        public string Outcome { get; set; }
        public string OutcomePending { get; set; }
        public string SpecimenId { get; set; }
        public Enums.TestOrderStatus Status { get; set; }
        public DateTime? DateApproved { get; set; }
    }

    public class ReportInfo : BusinessEntity
    {
        public string AttachedToLimsKey { get; set; }
        public string AttachedToEntity { get; set; }
        public string AttachedToKey { get; set; }
        public string TypeOfReport { get; set; }
        public string Outcome { get; set; }
        public DateTime DateReceived { get; set; }
        public byte[] AttachmentFileBytes { get; set; }
    }
}
