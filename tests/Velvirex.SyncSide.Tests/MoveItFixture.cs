using CORE.Interfaces;
using CORE.Support;
using CORE.Synchronizing;

using Microsoft.AspNetCore.Builder;

namespace Velvirex.SyncSide.Tests;

/// <summary>
/// Starts the MoveIT stand-in on a free loopback port over a temporary folder, points the
/// settings at it and sets the synchronizer up as the host does. Common is static, so every test
/// that uses it shares this fixture and runs in one collection.
/// </summary>
public sealed class MoveItFixture : IDisposable
{
    public const string AppId = "TESTAPP";
    public const string User = "tester";
    public const string Password = "secret";

    private readonly WebApplication _server;

    public string ServerFolder { get; } = Path.Combine(Path.GetTempPath(), "moveit-" + Guid.NewGuid().ToString("N"));
    public string Url { get; }
    public CoreConnectionV8 Core { get; } = new CoreConnectionV8();
    public ListLogger Logger { get; } = new ListLogger();
    public DataSynchronizer Synchronizer { get; } = new DataSynchronizer();

    public MoveItFixture()
    {
        foreach (var folder in new[] { "TEMP", "OrdersIn", "ResultsOut" }) Directory.CreateDirectory(Folder(folder));
        _server = MoveItServer.Create(ServerFolder, User, Password, "http://127.0.0.1:0");
        _server.StartAsync().GetAwaiter().GetResult();
        Url = _server.Urls.First() + "/api/v1/";

        // The first read of the settings writes the defaults, since the file is missing.
        File.Delete(Path.Combine(AppContext.BaseDirectory, "Velvirex.Settings.Json"));
        var settings = Common.Settings;
        settings.Address = Url;
        settings.User = User;
        settings.Pass = Password;
        settings.ClientCode = "CLIENT1";
        settings.Environment = "TEST";
        settings.ExtensionType = "xml";
        settings.UploadTimerInMinutes = 60;
        settings.MoveItTempFolder = "TEMP";
        settings.MoveItOrdersInFolder = "OrdersIn";
        settings.MoveItResultsOutFolder = "ResultsOut";

        Synchronizer.Setup(new ClientSynchronizerSetup { AppId = AppId, Settings = new SynchronizerSettings(), CoreConnection = Core, Logger = Logger });
    }

    public string Folder(string name) => Path.Combine(ServerFolder, name);

    /// <summary>
    /// Empties the server's folders, the Inbox and the Outbox.
    /// </summary>
    public void Reset()
    {
        foreach (var folder in new[] { Folder("TEMP"), Folder("OrdersIn"), Folder("ResultsOut"), Common.InboxLocation, Common.OutboxLocation })
            foreach (var file in Directory.GetFiles(folder)) File.Delete(file);
    }

    public void Dispose()
    {
        _server.StopAsync().GetAwaiter().GetResult();
        Directory.Delete(ServerFolder, true);
    }
}

public class ListLogger : ILogger
{
    public List<string> Errors { get; } = new List<string>();

    public void LogError(string message) => Errors.Add(message);

    public void LogError(Exception ex) => Errors.Add(ex.Message);
}

[CollectionDefinition("MoveIT")]
public class MoveItCollection : ICollectionFixture<MoveItFixture>
{
}
