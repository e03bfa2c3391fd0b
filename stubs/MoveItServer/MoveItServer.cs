// Stand-in for a MoveIT Transfer server, which can't be had here. Each sub-folder of the served
// folder is a MoveIT folder, whose path is "/" and its path relative to the served folder, and its
// files are that folder's files, so files put there by hand show up and uploads land there. Ids
// are handed out as folders and files are first seen and stay the same for the server's life.
using System.Globalization;

using Microsoft.AspNetCore.Http.HttpResults;

public class MoveItServer
{
    private const int TokenSeconds = 1200;
    private const int PerPage = 25;

    private readonly string _root;
    private readonly string _user;
    private readonly string _password;
    private readonly object _lock = new object();
    private readonly Dictionary<string, DateTime> _tokens = new Dictionary<string, DateTime>();
    private readonly Dictionary<string, string> _idsByPath = new Dictionary<string, string>();
    private readonly Dictionary<string, string> _pathsById = new Dictionary<string, string>();
    private readonly Dictionary<string, int> _downloads = new Dictionary<string, int>();
    private int _lastId;

    private MoveItServer(string root, string user, string password)
    {
        _root = Path.GetFullPath(root);
        _user = user;
        _password = password;
    }

    /// <summary>
    /// Builds the server for the folder root, bound to 127.0.0.1 on the port of address (0 picks
    /// a free one, which app.Urls shows once it has started).
    /// </summary>
    public static WebApplication Create(string root, string user, string password, string address)
    {
        var server = new MoveItServer(root, user, password);
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        var app = builder.Build();
        app.Urls.Add("http://127.0.0.1:" + new Uri(address).Port);

        app.Use(async (context, next) =>
        {
            var path = context.Request.Path.Value ?? "";
            if (!path.Equals("/api/v1/token", StringComparison.OrdinalIgnoreCase) && !server.IsAuthorized(context.Request))
            {
                await Error(401, "A valid bearer token is required.").ExecuteAsync(context);
                return;
            }
            await next(context);
        });

        var api = app.MapGroup("/api/v1");
        api.MapPost("/token", async (HttpRequest request) => server.Token(await request.ReadFormAsync()));
        api.MapGet("/folders", (int? page, int? perPage) => server.ListFolders(page ?? 1, perPage ?? PerPage));
        api.MapGet("/folders/{id}/files", (string id, int? page, int? perPage) => server.ListFiles(id, page ?? 1, perPage ?? PerPage));
        api.MapPost("/folders/{id}/files", async (string id, HttpRequest request) => await server.Upload(id, request));
        api.MapPost("/files/{id}/move", (string id, MoveRequest move) => server.Move(id, move?.DestinationFolderId));
        api.MapGet("/files/{id}/download", (string id) => server.Download(id));
        api.MapDelete("/files/{id}", (string id) => server.Delete(id));
        return app;
    }

    public class MoveRequest
    {
        public string DestinationFolderId { get; set; }
    }

    private static JsonHttpResult<object> Error(int status, string details)
    {
        return TypedResults.Json<object>(new { errorCode = status, details }, statusCode: status);
    }

    private bool IsAuthorized(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return false;
        lock (_lock)
        {
            return _tokens.TryGetValue(header.Substring(7).Trim(), out var expires) && expires > DateTime.UtcNow;
        }
    }

    private IResult Token(IFormCollection form)
    {
        // Every grant but password is refused here, so the refresh_token handed out below is never
        // accepted, whereas MoveIT Transfer also takes the refresh_token grant.
        if (form["grant_type"] != "password")
            return Results.Json(new { error = "unsupported_grant_type", error_description = "Only the password grant is supported." }, statusCode: 400);
        if (form["username"] != _user || form["password"] != _password)
            return Results.Json(new { error = "invalid_grant", error_description = "The user name or password is incorrect." }, statusCode: 400);

        var token = Guid.NewGuid().ToString("N");
        lock (_lock)
        {
            _tokens[token] = DateTime.UtcNow.AddSeconds(TokenSeconds);
        }
        return Results.Json(new { access_token = token, token_type = "bearer", expires_in = TokenSeconds, refresh_token = Guid.NewGuid().ToString("N") });
    }

    private IResult ListFolders(int page, int perPage)
    {
        lock (_lock)
        {
            var folders = Directory.EnumerateDirectories(_root, "*", SearchOption.AllDirectories).OrderBy(d => d, StringComparer.Ordinal).Select(FolderRecord).ToList();
            return Listing(folders, page, perPage);
        }
    }

    private IResult ListFiles(string folderId, int page, int perPage)
    {
        lock (_lock)
        {
            var folder = FolderPath(folderId);
            if (folder == null) return Error(404, "Folder " + folderId + " was not found.");
            var files = Directory.EnumerateFiles(folder).OrderBy(f => f, StringComparer.Ordinal).Select(FileRecord).ToList();
            return Listing(files, page, perPage);
        }
    }

    private async Task<IResult> Upload(string folderId, HttpRequest request)
    {
        var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
        var file = form?.Files["file"];
        if (file == null) return Error(400, "The request has no form file \"file\".");

        using var buffer = new MemoryStream();
        await file.CopyToAsync(buffer);
        lock (_lock)
        {
            var folder = FolderPath(folderId);
            if (folder == null) return Error(404, "Folder " + folderId + " was not found.");
            var path = Path.Combine(folder, Path.GetFileName(file.FileName));
            File.WriteAllBytes(path, buffer.ToArray());
            return Results.Json(FileRecord(path), statusCode: 201);
        }
    }

    private IResult Move(string fileId, string destinationFolderId)
    {
        lock (_lock)
        {
            var path = FilePath(fileId);
            if (path == null) return Error(404, "File " + fileId + " was not found.");
            var folder = FolderPath(destinationFolderId ?? "");
            if (folder == null) return Error(404, "Folder " + destinationFolderId + " was not found.");

            var destination = Path.Combine(folder, Path.GetFileName(path));
            if (destination != path)
            {
                // A file of the same name at the destination is replaced, and its id goes with it.
                if (_idsByPath.Remove(destination, out var replacedId)) _pathsById.Remove(replacedId);
                File.Move(path, destination, true);
                _idsByPath.Remove(path);
                _idsByPath[destination] = fileId;
                _pathsById[fileId] = destination;
            }
            return Results.Json(FileRecord(destination));
        }
    }

    private IResult Download(string fileId)
    {
        lock (_lock)
        {
            var path = FilePath(fileId);
            if (path == null) return Error(404, "File " + fileId + " was not found.");
            _downloads[fileId] = _downloads.GetValueOrDefault(fileId) + 1;
            return Results.File(File.ReadAllBytes(path), "application/octet-stream", Path.GetFileName(path));
        }
    }

    private IResult Delete(string fileId)
    {
        lock (_lock)
        {
            var path = FilePath(fileId);
            if (path == null) return Error(404, "File " + fileId + " was not found.");
            File.Delete(path);
            return Results.NoContent();
        }
    }

    /// <summary>
    /// One page of a listing: perPage items (25 unless asked), counting pages from 1.
    /// </summary>
    private static IResult Listing<T>(List<T> items, int page, int perPage)
    {
        perPage = Math.Max(perPage, 1);
        return Results.Json(new
        {
            items = items.Skip((Math.Max(page, 1) - 1) * perPage).Take(perPage),
            paging = new { page, perPage, totalItems = items.Count, totalPages = (items.Count + perPage - 1) / perPage },
            sorting = new[] { new { sortField = "path", sortDirection = "asc" } }
        });
    }

    private object FolderRecord(string folder)
    {
        var parent = Path.GetDirectoryName(folder);
        return new
        {
            id = IdOf(folder),
            parentId = parent == _root ? "0" : IdOf(parent),
            name = Path.GetFileName(folder),
            lastContentChangeTime = Stamp(Directory.GetLastWriteTimeUtc(folder)),
            folderType = "Normal",
            path = MoveItPath(folder),
            isShared = false,
            subfolderCount = Directory.GetDirectories(folder).Length,
            totalFileCount = Directory.GetFiles(folder).Length,
        };
    }

    private object FileRecord(string file)
    {
        var id = IdOf(file);
        var downloads = _downloads.GetValueOrDefault(id);
        return new
        {
            id,
            name = Path.GetFileName(file),
            path = MoveItPath(file),
            size = new FileInfo(file).Length,
            uploadStamp = Stamp(File.GetLastWriteTimeUtc(file)),
            isNew = downloads == 0,
            folderId = IdOf(Path.GetDirectoryName(file)),
            originalFilename = Path.GetFileName(file),
            uploadUsername = _user,
            downloadCount = downloads,
        };
    }

    private string IdOf(string path)
    {
        if (!_idsByPath.TryGetValue(path, out var id))
        {
            id = (++_lastId).ToString(CultureInfo.InvariantCulture);
            _idsByPath[path] = id;
            _pathsById[id] = path;
        }
        return id;
    }

    /// <summary>
    /// The folder with that id, seeing folders made by hand since the last listing; null when
    /// there is none.
    /// </summary>
    private string FolderPath(string id)
    {
        foreach (var folder in Directory.EnumerateDirectories(_root, "*", SearchOption.AllDirectories)) IdOf(folder);
        return _pathsById.TryGetValue(id, out var path) && Directory.Exists(path) ? path : null;
    }

    private string FilePath(string id)
    {
        return _pathsById.TryGetValue(id, out var path) && File.Exists(path) ? path : null;
    }

    private string MoveItPath(string path)
    {
        return "/" + Path.GetRelativePath(_root, path).Replace('\\', '/');
    }

    private static string Stamp(DateTime utc)
    {
        return utc.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
    }
}
