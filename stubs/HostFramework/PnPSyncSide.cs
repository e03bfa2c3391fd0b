// Stand-in for the host framework's PnP.SyncSide assembly, which can't be had here: the abstract
// base class that the host loads a client synchronizer through.
using System.Collections.Generic;

using CORE.Interfaces;
using CORE.Synchronizing;

using Newtonsoft.Json.Linq;

namespace PnP.SyncSide
{
    public abstract class DataSynchronizer
    {
        public abstract string SupportEmailAddress { get; }

        public abstract IClientAccess DataAccess { get; }

        /// <summary>
        /// What the host passed to Setup.
        /// </summary>
        protected ClientSynchronizerSetup SetupInfo { get; private set; }

        public abstract List<JournalIndex> GetNextJournals();

        public abstract JObject UpdateCoreJournalItem(JournalIndex journal, JObject coreItem);

        public virtual void Setup(ClientSynchronizerSetup setupInfo)
        {
            SetupInfo = setupInfo;
        }

        /// <summary>
        /// The host synchronizes a whole repo here; the stand-in does nothing more.
        /// </summary>
        public virtual void SynchronizeAllData(string repoName)
        {
        }
    }
}
