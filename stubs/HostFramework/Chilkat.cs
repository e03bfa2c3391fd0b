// Stand-in for the Chilkat SSH/SFTP component, which can't be had here. Chilkat is licensed: its
// unlock check stays in force, so UnlockComponent refuses every code and Connect fails while the
// component is not unlocked. The other members have the plainest bodies.
using System;

namespace Chilkat
{
    public class Ssh
    {
        public bool UnlockComponent(string unlockCode)
        {
            return false;
        }
    }

    public class SFtp : IDisposable
    {
        private const string NotUnlocked = "The component is not unlocked.";

        public int ConnectTimeoutMs { get; set; }
        public int IdleTimeoutMs { get; set; }
        public bool LastMethodSuccess { get; private set; }
        public string LastErrorText { get; private set; } = string.Empty;

        public bool Connect(string hostname, int port)
        {
            return Fail();
        }

        public bool AuthenticatePw(string login, string password)
        {
            return Fail();
        }

        public bool InitializeSftp()
        {
            return Fail();
        }

        public string OpenDir(string path)
        {
            Fail();
            return null;
        }

        public bool CreateDir(string path)
        {
            return Fail();
        }

        public string OpenFile(string remotePath, string access, string createDisposition)
        {
            Fail();
            return null;
        }

        public bool UploadFile(string handle, string fromLocalFilePath)
        {
            return Fail();
        }

        public SFtpDir ReadDir(string handle)
        {
            Fail();
            return null;
        }

        public bool DownloadFileByName(string remoteFilePath, string localFilePath)
        {
            return Fail();
        }

        public bool RemoveFile(string remoteFilePath)
        {
            return Fail();
        }

        public bool CloseHandle(string handle)
        {
            return Fail();
        }

        public void Dispose()
        {
        }

        private bool Fail()
        {
            LastMethodSuccess = false;
            LastErrorText = NotUnlocked;
            return false;
        }
    }

    public class SFtpDir
    {
        public int NumFilesAndDirs { get; set; }

        /// <summary>
        /// Every index gives null here, whereas Chilkat's SFtpDir returns the entry at that index.
        /// </summary>
        public SFtpFile GetFileObject(int index)
        {
            return null;
        }
    }

    public class SFtpFile
    {
        public string Filename { get; set; }
    }
}
