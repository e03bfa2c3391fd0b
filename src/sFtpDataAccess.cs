/*
 * Talks to an SFTP server through Chilkat, using the address, port, user and folder names from
 * AppSettings and a password decoded once in the constructor. Each operation opens its own
 * connection through GetFTPConnection and disposes it at the end of a using block.
 * GetFTPConnection throws on any failed connect, login or subsystem start, so failures arrive as
 * exceptions rather than as null. SendFile uploads one local file into the Outbox folder.
 * GetFilesFromInbox downloads the Inbox files whose names start with a prefix and then removes
 * each one from the server.
 */
using System;
using System.IO;
using System.Linq;

using CORE.Encryption;
using CORE.RequestAndResponses;

namespace Velvirex.SyncSide
{
    internal class SFTPDataAccess
    {

        private AppSettings Settings { get; }

        private string Address { get => Settings.Address; }
        /// <summary>
        /// Converted on every read. Convert.ToInt32 turns a null port into 0 and throws on text
        /// that is not a number.
        /// </summary>
        private int Port { get => Convert.ToInt32(Settings.Port); }
        private string OutboxFolder { get => Settings.Outbox; }
        private string InboxFolder { get => Settings.Inbox; }
        private string UserName { get => Settings.User; }
        private string UserPass { get; }
        private string ErrorMessage { get; set; }

        public SFTPDataAccess(AppSettings connectionSettings)
        {
            Settings = connectionSettings;
            UserPass = TK5Cryptography.DecodeString(Settings.Pass);
        }


        /// <summary>
        /// Reports whether a connection can be opened. With throwException true, a failure becomes
        /// a ClientOfflineException.
        /// </summary>
        public MessageResponse IsOnline(bool throwException = false)
        {
            try
            {
                // Disposing the connection ends the session straight after the check.
                using (var ftp = GetFTPConnection())
                {
                    if (ftp != null)
                    {
                        ErrorMessage = string.Empty;
                        return MessageResponse.IsSuccessful();
                    }

                    ErrorMessage = string.Format("Could not login into SFTP {0}:{1}", Address, Port);

                    if (throwException) throw new CORE.Exceptions.ClientOfflineException(ErrorMessage);

                    return MessageResponse.HasFailed(ErrorMessage);

                }

            }
            catch (Exception e)
            {
                if (throwException) throw new CORE.Exceptions.ClientOfflineException("Could not start the FTP Engine.\nError: " + e.Message, e);
                return MessageResponse.HasFailed(e.ToString());
            }
        }



        public MessageResponse SendFile(string filePath)
        {
            var fileName = Path.GetFileName(filePath);

            using (var ftp = GetFTPConnection())
            {
                // Opening the Outbox folder confirms it exists and can be read before anything is
                // written.
                var handle = ftp.OpenDir(OutboxFolder);
                if (!ftp.LastMethodSuccess) return MessageResponse.HasFailed("FTP ERROR: Could not move to the folder on the ftp: " + ftp.LastErrorText);

                var finalpath = OutboxFolder;
                ftp.CreateDir(finalpath);
                var handle2 = ftp.OpenDir(finalpath);

                // Path.Combine uses "\" on Windows, and the remote side needs "/". For example,
                // "Out" and "a.txt" become "Out/a.txt".
                var remoteFilepath = Path.Combine(OutboxFolder, fileName).Replace(@"\", @"/");
                var localFilePath = filePath.Replace(@"\", @"/");

                // "createTruncate" replaces any remote file of the same name.
                string handleFile = ftp.OpenFile(remoteFilepath, "writeOnly", "createTruncate");
                var suc = ftp.UploadFile(handleFile, localFilePath);

                if (!suc) return MessageResponse.HasFailed("Error uploading to FTP: " + ftp.LastErrorText);

                return MessageResponse.IsSuccessful();
            }
        }









        /// <summary>
        /// This method gets the files from the inbox folder and downloads them to the specified location, then removes those files from the remote ftp server.
        /// </summary>
        /// <param name="filesStartWith">the start of the file search query, mostly used to find certain reports or files with same start</param>
        /// <param name="downloadToLocation">where on the local hard drive to store the files</param>
        /// <exception cref="System.Exception">Ftp Errors</exception>
        public void GetFilesFromInbox(string filesStartWith, string downloadToLocation)
        {
            using (var ftp = GetFTPConnection())
            {

                if (ftp == null) throw new Exception("The Connection to the FTP Server is not working.  Please check user/Pass and if the system is Online");

                var handle = ftp.OpenDir(InboxFolder);
                if (!ftp.LastMethodSuccess) throw new Exception(ftp.LastErrorText);

                // One ReadDir call returns the whole listing.
                var dir = ftp.ReadDir(handle);
                if (!ftp.LastMethodSuccess) throw new Exception(ftp.LastErrorText);


                var numFilesAndDirs = dir.NumFilesAndDirs;
                // An empty directory returns here, before the local folder is created.
                if (numFilesAndDirs == 0) return;

                var localFolder = downloadToLocation;
                if (!Directory.Exists(localFolder)) Directory.CreateDirectory(localFolder);

                // Iterate over the files and direcotries
                bool success = false;
                for (int i = 0; i <= numFilesAndDirs - 1; i++)
                {

                    var file = dir.GetFileObject(i);

                    var n = file.Filename;

                    // An empty prefix matches every name. The comparison is case-sensitive.
                    if (!n.StartsWith(filesStartWith)) continue;

                    var localFilename = GetLocalFilePath(localFolder, file.Filename);
                    // A name that would resolve outside the local folder is skipped and stays on
                    // the server.
                    if (localFilename == null) continue;
                    var remoteFilename = Path.Combine(InboxFolder, file.Filename).Replace(@"\", @"/");

                    // Each file is downloaded before it is removed, so a failed download never
                    // removes anything. The first failure throws and ends the loop, leaving
                    // earlier files already moved.
                    success = ftp.DownloadFileByName(remoteFilename, localFilename);
                    if (!success) throw new Exception("Error - While Downloading from FTP ***" + ftp.LastErrorText + "***");

                    success = ftp.RemoveFile(remoteFilename);
                    if (!success) throw new Exception("Error - While removing file from FTP ***" + ftp.LastErrorText + "***");

                }

                // The directory handle is closed only after the loop finishes.
                success = ftp.CloseHandle(handle);
                if (!success) throw new Exception("Error - trying to close the FTP Channel ***" + ftp.LastErrorText + "***");
            }

        }


        /// <summary>
        /// Same check as in MoveItDataAccess: returns null when fileName would resolve outside
        /// localFolder.
        /// </summary>
        private static string GetLocalFilePath(string localFolder, string fileName)
        {
            var baseFolder = Path.GetFullPath(string.IsNullOrEmpty(localFolder) ? "." : localFolder);
            var fullPath = Path.GetFullPath(Path.Combine(baseFolder, fileName));
            var prefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }

        /// <summary>
        /// Connects with a 5 s connect timeout and a 10 s idle timeout, authenticates with the
        /// password, and starts the SFTP subsystem. Each step that fails throws with Chilkat's
        /// LastErrorText.
        /// </summary>
        private Chilkat.SFtp GetFTPConnection()
        {
            Chilkat.Ssh ssh = new Chilkat.Ssh();
            ssh.UnlockComponent("CHILKAT_UNLOCK_CODE");


            var csFtp = new Chilkat.SFtp();
            csFtp.ConnectTimeoutMs = 5000;
            csFtp.IdleTimeoutMs = 10000;
            bool success = csFtp.Connect(this.Address, this.Port);
            if (!success) throw new Exception("Could not connect to the SFTP, please check Address and port! Error: \n " + csFtp.LastErrorText);


            success = csFtp.AuthenticatePw(this.UserName, this.UserPass);
            if (!success) throw new Exception("invalid Login Credinitals for SFTP.  Error: \n" + csFtp.LastErrorText);


            success = csFtp.InitializeSftp();
            if (!success) throw new Exception("Could not initialize SFTP subsystem. Error: \n" + csFtp.LastErrorText);

            return csFtp;
        }


    }
}
