/*
 * Runs a console host for the synchronizer. It sets the synchronizer up with an in-memory
 * CoreConnectionV8 and a logger that writes to standard error, reports once whether the client
 * side is online, then reads one command per line from standard input. Submit stores the order in
 * the same core object that poll's reports are built against. The loop ends on quit or at the end
 * of input, both with exit code 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

using CORE.Interfaces;
using CORE.Support;
using CORE.Synchronizing;

using LWP.Business.Entity;

using Newtonsoft.Json;

namespace Velvirex.SyncSide.Example
{
    /// <summary>
    /// Does the sync host's part: sets up the synchronizer with a Core stand-in and a console
    /// logger, then reads commands from standard input.
    /// </summary>
    public static class Program
    {
        private class ConsoleLogger : ILogger
        {
            public void LogError(string message)
            {
                Console.Error.WriteLine("ERROR: " + message);
            }

            public void LogError(Exception ex)
            {
                Console.Error.WriteLine("ERROR: " + ex);
            }
        }

        public static int Main(string[] args)
        {
            // Without an app id the host prints its usage and exits with code 1 before anything is
            // set up.
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: Host APPID");
                return 1;
            }

            var core = new CoreConnectionV8();
            var sync = new DataSynchronizer();
            sync.Setup(new ClientSynchronizerSetup
            {
                AppId = args[0],
                Settings = new SynchronizerSettings(),
                CoreConnection = core,
                Logger = new ConsoleLogger()
            });

            // The online check runs once and only prints its result; the command loop starts even
            // when it failed.
            var online = sync.DataAccess.IsOnline();
            Console.WriteLine("IsOnline: " + (online.IsGood ? "good" : "failed: " + online.Message));
            Console.WriteLine("Outbox: " + Common.OutboxLocation);
            Console.WriteLine("Commands: submit FILE | poll | static CATEGORY | quit");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Splits into at most two parts, the command word and everything after it, so a
                // path with spaces stays whole: "submit my order.json" gives "submit" and "my
                // order.json".
                var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                // A missing argument becomes an empty string; submit then fails reading the file,
                // and the catch below prints that error.
                var argument = parts.Length > 1 ? parts[1] : "";
                try
                {
                    switch (parts[0])
                    {
                        case "submit":
                            var order = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(File.ReadAllText(argument));
                            // The order is first stored in Core's TestOrder repo under its Key, so
                            // Core already holds a matching order when a later poll reports on it.
                            core.Upsert("TestOrder", new TestOrderInfo { Key = Convert.ToString(order["Key"]) }, false);
                            var response = sync.DataAccess.SubmitNewOrder(order, order);
                            Console.WriteLine("submit: " + (response.IsGood ? "good" : "failed: " + response.Message));
                            break;
                        case "poll":
                            var journals = sync.GetNextJournals();
                            Console.WriteLine("poll: " + journals.Count + " journal(s)");
                            foreach (var journal in journals)
                            {
                                // No Core item is passed in; a null result means Core had no
                                // matching order, and the journal is archived either way.
                                var report = sync.UpdateCoreJournalItem(journal, null);
                                if (report == null)
                                    Console.WriteLine("  " + Path.GetFileName(journal.JournalRecordKey) + ": Core has no such order");
                                else
                                    Console.WriteLine("  report " + report["ClientUniqueKey"] + " for order " + report["AttachedToKey"] + ": outcome " + report["Outcome"] + ", " + report["AttachmentFileBytes"].ToObject<byte[]>().Length + " bytes");
                                sync.DataAccess.SetArchiveJournalRecord(journal.JournalRecordKey);
                            }
                            break;
                        case "static":
                            foreach (DataRow row in sync.DataAccess.GetStaticDataFor(argument).Rows)
                                Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
                            break;
                        case "quit":
                            return 0;
                        default:
                            Console.WriteLine("Commands: submit FILE | poll | static CATEGORY | quit");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(parts[0] + ": error: " + ex.Message);
                }
            }
            return 0;
        }
    }
}
