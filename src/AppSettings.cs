/*
 * Holds the app's connection, folder and file-naming settings as plain settable strings and one
 * integer, with no defaults or checks; ClientAccess reads them through Common.Settings.
 */
namespace Velvirex.SyncSide
{
    public class AppSettings
    {
        public string Address { get; set; }
        public string Port { get; set; }
        public string Inbox { get; set; }
        public string Outbox { get; set; }
        public string User { get; set; }
        public string Pass { get; set; }
        public string ClientCode { get; set; }

        public string Environment { get; set; }

        public string SupportEmailAddress { get; set; }
        public string TempLocation { get; set; }

        public string ReceiveFileName { get; set; }
        public string ExtensionType { get; set; }

        /// <summary>
        /// Read once by ClientAccess's constructor as both the first delay and the period of its
        /// upload timer.
        /// </summary>
        public int UploadTimerInMinutes { get; set; }

        public string MoveItTempFolder { get; set; }

        public string MoveItOrdersInFolder { get; set; }
        public string MoveItResultsOutFolder { get; set; }
    }
}
