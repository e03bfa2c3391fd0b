/*
 * Subclasses the PnP sync base so that report files waiting in the client's inbox folder reach
 * Core. GetNextJournals loads static data while none is held, requests queue updates, and turns
 * each "*.Pending" file in the inbox into a JournalIndex for the "Report" repository.
 * UpdateCoreJournalItem parses that file name, updates the matching TestOrder in Core, and returns
 * a ReportInfo, carrying the file's bytes, as JSON. Setup fills the shared statics in Common,
 * which both methods depend on, so it must run first.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;


using CORE.Interfaces;
using CORE.RequestAndResponses;
using CORE.Support;
using CORE.Synchronizing;

using LWP.Business;
using LWP.Business.Entity;
using LWP.Business.Enums;

using Newtonsoft.Json.Linq;

using PnP.SyncSide;

using static Velvirex.SyncSide.Extensions;

namespace Velvirex.SyncSide
{
    public class DataSynchronizer : PnP.SyncSide.DataSynchronizer
    {
        public override string SupportEmailAddress { get => Common.Settings.SupportEmailAddress; }


        public override IClientAccess DataAccess { get => Common.ClientAccess; }



        public override List<JournalIndex> GetNextJournals()
        {
            if (!Directory.Exists(Common.InboxLocation)) Directory.CreateDirectory(Common.InboxLocation);

            // This runs only while StaticDataTable is null, which normally means only the first
            // pass after startup.
            if (Common.ClientAccess.StaticDataTable == null)
            {
                Common.ClientAccess.GetStaticDataTable();
                SynchronizeAllData("StaticData");
            }

            Common.ClientAccess.GetUpdatesFor("RR_REPORT_DELIVERY_QUEUE", "", "", 0);


            // A file name is expected as orderKey.spec.date.outcome.extra.Pending. A name with
            // fewer than four dot-separated parts before ".Pending" throws here.
            // UpdateCoreJournalItem needs all five parts.
            var queue = Directory.EnumerateFiles(Common.InboxLocation, "*.Pending");

            var jrns = new List<JournalIndex>();
            foreach (var item in queue)
            {
                var clientSpec = Path.GetFileNameWithoutExtension(item);
                var clientSpecs = clientSpec.Split('.');
                var orderKey = clientSpecs[0];
                var spec = clientSpecs[1];
                var date = clientSpecs[2];
                var outcome = clientSpecs[3];

                // JournalRecordKey holds the full file path, which UpdateCoreJournalItem uses to
                // parse the name and read the bytes.
                var fji = new JournalIndex()
                {
                    CrudAction = "Upsert",
                    ItemKey = spec,
                    ItemLocation = item,
                    JournalRecordKey = item,
                    Priority = 100,
                    RepoName = "Report",
                };
                jrns.Add(fji);
            }

            return jrns;
        }



        public override JObject UpdateCoreJournalItem(JournalIndex journal, JObject coreItem)
        {
            var itemkey = journal.JournalRecordKey;
            var clientSpec = Path.GetFileNameWithoutExtension(itemkey);
            var clientSpecs = clientSpec.Split('.');
            var orderKey = clientSpecs[0];
            var spec = clientSpecs[1];
            var date = clientSpecs[2];
            var outcome = clientSpecs[3];
            var extraData = clientSpecs[4];

            var ord = Common.Core.Get<TestOrderInfo>("TestOrder", orderKey);
            // A null result means no journal item is produced when the order key is unknown in
            // Core.
            if (ord == null) return null;
            ord.Outcome = "Pending";
            ord.OutcomePending = outcome;
            // The order is keyed under this client id by specimen.
            ord.UpsertKey(Common.ClientId, spec);
            ord.SpecimenId = spec;
            ord.Status = TestOrderStatus.Approved;
            // The date part must be in yyyyMMddHHmmss form. If it does not parse, DateApproved
            // keeps its existing value.
            if (DateTime.TryParseExact(date, "yyyyMMddHHmmss", null, DateTimeStyles.None, out var result))
                ord.DateApproved = result;
            Common.Core.Upsert<TestOrderInfo>("TestOrder", ord, false);



            var re = new ReportInfo()
            {
                AttachedToLimsKey = spec,
                AttachedToEntity = "TestOrder",
                AttachedToKey = orderKey,
                TypeOfReport = "Final",
                Outcome = outcome,
                DateReceived = DateTime.Now,
                AttachmentFileBytes = File.ReadAllBytes(itemkey)
            };
            // The report is keyed by the full file name minus ".Pending", so every part of the
            // name, not just the specimen, identifies it.
            re.UpsertKey(Common.ClientId, clientSpec);
            return JObject.FromObject(re);

        }


        /// <summary>
        /// The base setup runs first, and then the shared statics in Common are filled from
        /// setupInfo.
        /// </summary>
        public override void Setup(ClientSynchronizerSetup setupInfo)
        {
            base.Setup(setupInfo);

            Common.ClientId = setupInfo.AppId;
            Common.SyncSettings = setupInfo.Settings;
            Common.Core = setupInfo.CoreConnection;
            Common.Logger = setupInfo.Logger;
        }


    }
}
