/*
 * Holds the plug-in's process-wide static state, which the other classes read instead of passing
 * it around. DataSynchronizer.Setup fills ClientId, SyncSettings, Core and Logger. ClientAccess
 * and Settings are created on their first read. Settings is read from a JSON file, and a file with
 * default values is written if none exists yet. InboxLocation and OutboxLocation build per-client
 * folders under AppPath and depend on ClientId, so Setup must run before they are read.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

using CORE.Encryption;

using LWP.Business;

using PnP.SyncSide;

namespace Velvirex.SyncSide
{
    public class Common
    {
        /// <summary>
        /// Cache filled by the Settings getter on its first read. SaveSettings writes whatever
        /// instance this holds.
        /// </summary>
        private static AppSettings _settings;
        private const string SettingsFileName = "Velvirex.Settings.Json";

        private static ClientAccess _clientAccess;
        public static ClientAccess ClientAccess
        {
            get
            {
                // Created on first read and then reused for the life of the process.
                if (_clientAccess == null) _clientAccess = new ClientAccess(); return _clientAccess;
            }
        }

        public static CORE.Support.CoreConnectionV8 Core { get; set; }
        public static CORE.Synchronizing.SynchronizerSettings SyncSettings { get; set; }
        public static CORE.Interfaces.ILogger Logger { get; set; }
        public static string InboxLocation
        {
            get
            {
                // For example, AppPath "C:\Sync" and ClientId "42" give "C:\Sync\sFtp\42\Inbox".
                // Path.Combine throws when ClientId is still null. The folder is created on
                // demand, so callers always get a path that exists.
                var p = Path.Combine(AppPath, "sFtp", ClientId, "Inbox");
                if (!Directory.Exists(p)) Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string OutboxLocation
        {
            get
            {
                var p = Path.Combine(AppPath, "sFtp", ClientId, "Outbox");
                if (!Directory.Exists(p)) Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string ClientId { get; set; }
        public static AppSettings Settings
        {
            get
            {
                // The first access reads the file or creates it, and later reads return that same
                // instance.
                if (_settings == null) _settings = LoadSettings();
                return _settings;
            }
        }

        public static string AppPath
        {
            get
            {
                // CodeBase is a URI. GetDirectoryName leaves a "file:\" prefix on it on Windows and
                // "file:/" on Unix, which the next lines strip to give a plain local path; a Unix
                // path keeps its leading "/".
                var codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                var path = Path.GetDirectoryName(codeBase);
                if (path.StartsWith(@"file:\")) path = path.Substring(6);
                else if (path.StartsWith("file:/")) path = path.Substring(5);
                return path;
            }
        }

        private static AppSettings LoadSettings()
        {
            // Loading looks in the app domain's base directory, while SaveSettings writes to
            // AppPath.
            string settingsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFileName);
            AppSettings settings = new AppSettings();

            if (File.Exists(settingsPath))
            {
                settings = JSON.LoadFromFile<AppSettings>(settingsPath);
            }
            else
            {
                // When no file exists, a default AppSettings is written out and also returned.
                JSON.DumpToFile(settingsPath, settings);
            }

            return settings;
        }

        public static void SaveSettings()
        {
            // AppPath is the folder of the executing assembly, taken from its CodeBase URI.
            string settingsPath = Path.Combine(AppPath, SettingsFileName);
            JSON.DumpToFile(settingsPath, Settings);
        }
    }
}
