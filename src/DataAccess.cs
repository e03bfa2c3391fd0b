/*
 * Wraps a MoveITConnector REST client to move files between local folders and remote folders.
 * Every public operation first calls IsOnline(true), which rebuilds the connector when it reports
 * NeedsRefresh and then logs in. ResetMoveIt throws away both the connector and the cached folder
 * ids. Uploads post the file into the temp folder named in the settings, find it again by name,
 * and move it to the destination folder. Downloads list a folder page by page and write each file
 * under a local folder. Every async call is blocked on with GetAwaiter().GetResult(). The small
 * classes at the end are the shapes that listing responses deserialize into.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using CORE.Encryption;
using CORE.RequestAndResponses;

namespace Velvirex.SyncSide
{

    public class MoveItDataAccess
    {
        private string ConnectionString { get; }
        private string UserName { get; }
        private string UserPass { get; }

        private MoveITConnector Api { get; set; }
        private string Token { get; set; }
        private string RefreshToken { get; set; }

        private AppSettings Settings { get; }

        /// <summary>
        /// Maps a folder name or path to its server id, ignoring case. GetFolderId fills it and
        /// ResetMoveIt empties it.
        /// </summary>
        private ConcurrentDictionary<string, string> FolderIds = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public MoveItDataAccess(AppSettings settings)
        {
            Settings = settings;

            ConnectionString = settings.Address;
            UserName = Settings.User;
            // Settings.Pass is kept encoded. It is decoded once here and reused each time the
            // connector is rebuilt.
            UserPass = TK5Cryptography.DecodeString(Settings.Pass);

            MoveITConnector.ConnectionInfo info = new MoveITConnector.ConnectionInfo
            {
                ApiUrlBase = ConnectionString,
                UserName = UserName,
                Password = UserPass
            };

            Api = new MoveITConnector(info);
        }

        public MoveItDataAccess(string connection, string user, string pass)
        {
            // The folder names still come from the plug-in's settings.
            Settings = Common.Settings;
            ConnectionString = connection;
            UserName = user;
            UserPass = TK5Cryptography.DecodeString(pass);

            MoveITConnector.ConnectionInfo info = new MoveITConnector.ConnectionInfo
            {
                ApiUrlBase = connection,
                UserName = user,
                Password = UserPass
            };

            Api = new MoveITConnector(info);
        }

        /// <summary>
        /// Returns a failed response holding the exception text, unless throwException is true, in
        /// which case it rethrows. Internal callers pass true, so a failed login stops an operation
        /// before any request is sent.
        /// </summary>
        public MessageResponse IsOnline(bool throwException = false)
        {
            try
            {
                if (Api.NeedsRefresh) ResetMoveIt();
                Api.Login();
                return MessageResponse.IsSuccessful();
            }
            catch (Exception ex)
            {
                if (throwException) throw;
                return MessageResponse.HasFailed(ex.ToString());
            }
        }

        /// <summary>
        /// Every exception is swallowed, so Logout never throws.
        /// </summary>
        public void Logout()
        {
            try
            {
                ResetMoveIt();
            }
            catch { }
        }

        public MessageResponse TempMoveUploadFile(string localFilePath, string moveItFolder)
        {
            // This call sits outside the try, so a login failure reaches the caller as an
            // exception rather than as a failed response.
            IsOnline(true);
            try
            {
                byte[] ba = File.ReadAllBytes(localFilePath);
                string fileName = Path.GetFileName(localFilePath);

                var folderId = GetFolderId(Settings.MoveItTempFolder);
                if (string.IsNullOrEmpty(folderId)) return MessageResponse.HasFailed("StopError: MoveIT could not find the TEMP folder!  Upload failed.");

                var d = Api.PostAsync<Dictionary<string, string>>("folders/" + folderId + "/files", ba, MoveITConnector.PostContentType.Multipart, fileName).GetAwaiter().GetResult();
                // A response with fewer than 10 entries is treated as an error body. Its errorCode
                // and details, when present, are added to the message, and the connector is reset.
                if (d.Count < 10)
                {
                    var err = "StopError: The file did not upload correctly to the MoveIT System.";
                    if (d.ContainsKey("errorCode")) err += "\nErrorCode: " + d["errorCode"];
                    if (d.ContainsKey("details")) err += "\nDetails: " + d["details"];
                    ResetMoveIt();
                    return MessageResponse.HasFailed(err);
                }

                // If the response has no "id" key, the indexer throws and the catch below reports
                // the failure.
                var fileId = d["id"];
                if (string.IsNullOrEmpty(fileId))
                {
                    var err = "The file did not upload correctly to the MoveIT System.  We did not receive a file id?";
                    ResetMoveIt();
                    return MessageResponse.HasFailed(err);
                }

                // The file is looked up again by name in the temp folder's listing, and the id
                // found there replaces the one from the post.
                fileId = GetFileId(folderId, fileName);
                if (string.IsNullOrEmpty(fileId)) return MessageResponse.HasFailed("MoveIT said the file was uploaded to the TEMP directory, but we cannot find the file \"" + fileName + "\".");

                string destFolderId = GetFolderId(moveItFolder);

                if (!MoveFile(fileId, destFolderId))
                {
                    // When the move fails, the uploaded copy is deleted from the temp folder
                    // before the failure is reported.
                    DeleteFile(fileId);
                    return MessageResponse.HasFailed("StopError: MoveIT was unsuccessful in moving the file \"" + fileName + "\" from the temp folder to the \"" + moveItFolder + "\".");
                }

                return MessageResponse.IsSuccessful();
            }
            catch (Exception ex)
            {
                // Any exception here, including one thrown by DeleteFile, resets the connector and
                // becomes a failed response with the message and stack trace.
                ResetMoveIt();
                var mess = "StopError: MoveIT gave an Unknown error: " + ex.Message + "\nStack: MoveItDataAccess.UploadFile\nBigStack: " + ex.StackTrace;
                return MessageResponse.HasFailed(mess);
            }
        }

        /// <summary>
        /// Same steps as TempMoveUploadFile: read the file, post it to the temp folder, check the
        /// response, find the file by name, then move it or delete it.
        /// </summary>
        public MessageResponse UploadFile(string localFilePath, string moveItFolder)
        {

            IsOnline(true);

            try
            {
                byte[] ba = File.ReadAllBytes(localFilePath);
                string fileName = Path.GetFileName(localFilePath);

                var folderId = GetFolderId(Settings.MoveItTempFolder);
                if (string.IsNullOrEmpty(folderId)) return MessageResponse.HasFailed("StopError: MoveIT could not find the TEMP folder!  Upload failed.");

                var d = Api.PostAsync<Dictionary<string, string>>("folders/" + folderId + "/files", ba, MoveITConnector.PostContentType.Multipart, fileName).GetAwaiter().GetResult();
                if (d.Count < 10)
                {
                    var err = "StopError: The file did not upload correctly to the MoveIT System.";
                    if (d.ContainsKey("errorCode")) err += "\nErrorCode: " + d["errorCode"];
                    if (d.ContainsKey("details")) err += "\nDetails: " + d["details"];
                    ResetMoveIt();
                    return MessageResponse.HasFailed(err);
                }

                var fileId = d["id"];
                if (string.IsNullOrEmpty(fileId))
                {
                    var err = "The file did not upload correctly to the MoveIT System.  We did not receive a file id?";
                    ResetMoveIt();
                    return MessageResponse.HasFailed(err);
                }

                fileId = GetFileId(folderId, fileName);
                if (string.IsNullOrEmpty(fileId)) return MessageResponse.HasFailed("MoveIT said the file was uploaded to the TEMP directory, but we cannot find the file \"" + fileName + "\".");

                string destFolderId = GetFolderId(moveItFolder);

                if (!MoveFile(fileId, destFolderId))
                {
                    DeleteFile(fileId);
                    return MessageResponse.HasFailed("StopError: MoveIT was unsuccessful in moving the file \"" + fileName + "\" from the temp folder to the \"" + moveItFolder + "\".");
                }

                return MessageResponse.IsSuccessful();
            }
            catch (Exception ex)
            {
                ResetMoveIt();
                var mess = "StopError: MoveIT gave an Unknown error: " + ex.Message + "\nStack: MoveItDataAccess.UploadFile\nBigStack: " + ex.StackTrace;
                return MessageResponse.HasFailed(mess);
            }
        }

        /// <summary>
        /// Copies every file in the remote folder to the local folder and leaves the remote files
        /// in place. The success message is the count as text. For example, three remote files with
        /// one rejected by GetLocalFilePath give "2".
        /// </summary>
        public MessageResponse DownloadFiles(string moveItFolder, string localDestinationFolder)
        {
            IsOnline(true);
            var folderId = GetFolderId(moveItFolder);
            int count = 0;

            if (string.IsNullOrEmpty(folderId)) return MessageResponse.HasFailed("MoveIT Could not find the folder \"" + moveItFolder + "\", no ID was returned.");

            var fi = GetFileListing(folderId);

            foreach (var item in fi.Items)
            {
                var id = item.id;
                var fileName = item.name;
                var localFilePath = GetLocalFilePath(localDestinationFolder, fileName);
                // A name that would resolve outside the destination folder is skipped and not
                // counted.
                if (localFilePath == null) continue;

                var ba = Api.GetByteArrayAsync("files/" + id + "/download").GetAwaiter().GetResult();

                // An existing local file with the same name is replaced.
                if (File.Exists(localFilePath)) File.Delete(localFilePath);
                File.WriteAllBytes(localFilePath, ba);
                count++;
            }

            return MessageResponse.IsSuccessful(string.Format("{0}", count));
        }

        /// <summary>
        /// Works like DownloadFiles but deletes each remote file after writing it locally. If the
        /// write or the delete throws, the error is printed and rethrown. The loop then stops, with
        /// earlier files already copied and removed and later files untouched.
        /// </summary>
        public MessageResponse DownloadAndRemoveFiles(string moveItFolder, string localDestinationFolder)
        {
            IsOnline(true);
            var folderId = GetFolderId(moveItFolder);
            int count = 0;

            if (string.IsNullOrEmpty(folderId)) return MessageResponse.HasFailed("MoveIT Could not find the folder \"" + moveItFolder + "\", no ID was returned.");

            var fi = GetFileListing(folderId);

            foreach (var item in fi.Items)
            {
                var id = item.id;
                var fileName = item.name;
                var localFilePath = GetLocalFilePath(localDestinationFolder, fileName);
                if (localFilePath == null) continue;

                var ba = Api.GetByteArrayAsync("files/" + id + "/download").GetAwaiter().GetResult();

                if (File.Exists(localFilePath)) File.Delete(localFilePath);
                try
                {
                    File.WriteAllBytes(localFilePath, ba);
                    DeleteFile(id);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    throw;
                }

                count++;
            }

            return MessageResponse.IsSuccessful(string.Format("{0}", count));
        }

        public byte[] DownloadFile(string id)
        {
            IsOnline(true);
            // Returns the raw bytes of one remote file by id and writes nothing to disk.
            return Api.GetByteArrayAsync("files/" + id + "/download").GetAwaiter().GetResult();
        }

        /// <summary>
        /// Waits for the server to confirm the deletion, and throws when it fails.
        /// </summary>
        public void DeleteFile(string fileId)
        {
            IsOnline(true);
            Api.DeleteAsync("files/" + fileId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the cached id when there is one. Otherwise it fetches every page of the folder
        /// listing and searches it.
        /// </summary>
        private string GetFolderId(string folderName)
        {
            // if we allready have the id...
            if (FolderIds.ContainsKey(folderName)) return FolderIds[folderName];

            // otherwise look it up
            var fi = GetFolderListing();
            // The match ignores case and takes the first folder whose path ends with the name as
            // whole path parts, so "In" matches "/Home/In" but not "/Home/Inbox", and a name that
            // starts with "/" is a full path.
            var dbItem = fi.Items.FirstOrDefault(x => ("/" + x.path.ToLower()).EndsWith("/" + folderName.ToLower()));
            // A miss is not cached, so each lookup of an unknown name fetches the full listing
            // again.
            if (dbItem == null) return null;
            // TryAdd keeps an entry another thread may have added first, and the return reads back
            // whichever value is stored.
            FolderIds.TryAdd(folderName, dbItem.id);

            return FolderIds[folderName];
        }

        /// <summary>
        /// Drops the cached folder ids and disposes the current connector. It then builds a new
        /// connector from the stored address and credentials, and the next IsOnline logs in again.
        /// </summary>
        private void ResetMoveIt()
        {
            FolderIds.Clear();
            FolderIds = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            Api.Dispose();
            RefreshToken = string.Empty;
            Token = string.Empty;
            Api = null;

            MoveITConnector.ConnectionInfo info = new MoveITConnector.ConnectionInfo
            {
                ApiUrlBase = ConnectionString,
                UserName = UserName,
                Password = UserPass
            };
            Api = new MoveITConnector(info);
        }

        /// <summary>
        /// The first request returns page one along with Paging.totalPages. For example, totalPages
        /// 3 makes the loop fetch pages 2 and 3 and append their items.
        /// </summary>
        private MoveItFolderListing GetFolderListing()
        {
            IsOnline(true);
            var listing = Api.GetAsync<MoveItFolderListing>("folders").GetAwaiter().GetResult();
            // The later pages are read too, so a listing longer than one page is whole.
            for (var page = 2; page <= listing.Paging.totalPages; page++)
                listing.Items.AddRange(Api.GetAsync<MoveItFolderListing>("folders?page=" + page).GetAwaiter().GetResult().Items);
            return listing;
        }

        /// <summary>
        /// Collects every page of one folder's file listing in the same way as GetFolderListing.
        /// </summary>
        private MoveItFileListing GetFileListing(string folderId)
        {
            IsOnline(true);
            var listing = Api.GetAsync<MoveItFileListing>("folders/" + folderId + "/files").GetAwaiter().GetResult();
            for (var page = 2; page <= listing.Paging.totalPages; page++)
                listing.Items.AddRange(Api.GetAsync<MoveItFileListing>("folders/" + folderId + "/files?page=" + page).GetAwaiter().GetResult().Items);
            return listing;
        }

        /// <summary>
        /// Posts a JSON body holding destinationFolderId. A response with fewer than 10 entries is
        /// taken as an error, and the method returns false.
        /// </summary>
        private bool MoveFile(string fileId, string destinationFolderId)
        {
            IsOnline(true);
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("destinationFolderId", destinationFolderId);

            var d = Api.PostAsync<Dictionary<string, object>>("files/" + fileId + "/move", data, MoveITConnector.PostContentType.Json, "").GetAwaiter().GetResult();
            if (d.Count < 10)
            {
                string Message = "The file did not move within the MoveIT System.";
                if (d.ContainsKey("errorCode")) Message += string.Format("\nErrorCode: {0}", d["errorCode"]);
                if (d.ContainsKey("details")) Message += string.Format("\nDetails: {0}", d["details"]);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the same move request as MoveFile, to the same endpoint with the same body.
        /// </summary>
        private bool RenameFile(string fileId, string destinationFolderId)
        {
            IsOnline(true);
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("destinationFolderId", destinationFolderId);

            var d = Api.PostAsync<Dictionary<string, object>>("files/" + fileId + "/move", data, MoveITConnector.PostContentType.Json, "").GetAwaiter().GetResult();
            if (d.Count < 10)
            {
                string Message = "The file did not move within the MoveIT System.";
                if (d.ContainsKey("errorCode")) Message += string.Format("\nErrorCode: {0}", d["errorCode"]);
                if (d.ContainsKey("details")) Message += string.Format("\nDetails: {0}", d["details"]);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks up a file id by exact name, ignoring case, within the folder's listing. Returns an
        /// empty string, not null, when no file matches.
        /// </summary>
        private string GetFileId(string folderID, string fileName)
        {
            IsOnline(true);

            fileName = fileName.ToLower();

            var fi = GetFileListing(folderID);
            foreach (var item in fi.Items)
            {

                var id = item.id;
                var text = item.name.ToLower();

                if (fileName == text) return id;
            }
            return "";
        }

        /// <summary>
        /// Resolves fileName inside localFolder and returns null when the result lies outside it.
        /// An empty folder means the current directory. For example, folder "C:\In" with name
        /// "..\x.txt" resolves to "C:\x.txt", which lacks the prefix "C:\In\" and yields null. The
        /// trailing separator also keeps "C:\Inbox2" from passing as inside "C:\Inbox".
        /// </summary>
        private static string GetLocalFilePath(string localFolder, string fileName)
        {
            var baseFolder = Path.GetFullPath(string.IsNullOrEmpty(localFolder) ? "." : localFolder);
            var fullPath = Path.GetFullPath(Path.Combine(baseFolder, fileName));
            var prefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }



    }



    #region data

    /// <summary>
    /// One page of a folder's file listing. Paging.totalPages drives the paging loop in
    /// GetFileListing.
    /// </summary>
    class MoveItFileListing
    {
        public List<FileItem> Items { get; set; }
        public PagingInfo Paging { get; set; }

        public List<SortingInfo> Sorting { get; set; }
    }

    /// <summary>
    /// Paging block of a listing response. Only totalPages is read here.
    /// </summary>
    class PagingInfo
    {
        public int page { get; set; }
        public int perPage { get; set; }
        public int totalItems { get; set; }
        public int totalPages { get; set; }
    }

    /// <summary>
    /// Only id and name are read, for downloads and for GetFileId.
    /// </summary>
    class FileItem
    {
        public string id { get; set; }
        public string name { get; set; }
        public string path { get; set; }
        public int size { get; set; }
        public string uploadStamp { get; set; }
        public bool isNew { get; set; }
    }

    class SortingInfo
    {
        public string sortField { get; set; }
        public string sortDirection { get; set; }
    }

    /// <summary>
    /// One page of the folder listing. Each item's path is what GetFolderId matches against.
    /// </summary>
    class MoveItFolderListing
    {
        public List<FolderItem> Items { get; set; }
        public PagingInfo Paging { get; set; }

        public List<SortingInfo> Sorting { get; set; }
    }

    public class FolderItem
    {
        public string id { get; set; }
        public string parentId { get; set; }
        public string name { get; set; }
        public string lastContentChangeTime { get; set; }
        public string folderType { get; set; }
        public string path { get; set; }
        public bool isShared { get; set; }
        public PermissionInfo permission { get; set; }
        public int subfolderCount { get; set; }
        public int totalFileCount { get; set; }
        public int sharedWithUsersCount { get; set; }
        public int sharedWithGroupsCount { get; set; }
    }

    public class PermissionInfo
    {
        public bool canListSubfolders { get; set; }
        public bool canAddSubfolders { get; set; }
        public bool canChangeSettings { get; set; }
        public bool canDelete { get; set; }
        public bool canListFiles { get; set; }
        public bool canReadFiles { get; set; }
        public bool canWriteFiles { get; set; }
        public bool canDeleteFiles { get; set; }
        public bool canShare { get; set; }

    }

    /// <summary>
    /// IsError is true whenever Error holds a non-empty string.
    /// </summary>
    public class MoveITTokenInfo
    {
        public string Access_Token { get; set; }
        public string Token_Type { get; set; }
        public int Expires_In { get; set; }
        public string Refresh_Token { get; set; }


        public string Error { get; set; }
        public string Error_Description { get; set; }
        public bool IsError { get => !string.IsNullOrEmpty(Error); }
    }

    #endregion

}
