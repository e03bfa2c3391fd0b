/*
 * Runs MoveItDataAccess against the local MoveIT server that the fixture starts. It checks that
 * downloads copy every file from the named folder into the Inbox and leave the remote copies in
 * place, that uploads reach the target folder by way of TEMP, and that an unknown folder name
 * gives a failed response.
 */
namespace Velvirex.SyncSide.Tests;

[Collection("MoveIT")]
public class MoveItDataAccessTests
{
    private readonly MoveItFixture _fixture;

    public MoveItDataAccessTests(MoveItFixture fixture)
    {
        _fixture = fixture;
        _fixture.Reset();
    }

    [Fact]
    public void DownloadFiles_CopiesAndKeepsTheRemoteFiles()
    {
        // More files than one listing page, and a folder listed first whose path holds the name.
        for (var i = 0; i < 30; i++) File.WriteAllText(Path.Combine(_fixture.Folder("ResultsOut"), i + ".txt"), i.ToString());
        // OldResultsOut contains ResultsOut in its name, and its file must not be downloaded.
        Directory.CreateDirectory(_fixture.Folder("OldResultsOut"));
        File.WriteAllText(Path.Combine(_fixture.Folder("OldResultsOut"), "old.txt"), "old");
        var access = new MoveItDataAccess(Common.Settings);

        var response = access.DownloadFiles("ResultsOut", Common.InboxLocation);

        Assert.True(response.IsGood);
        // On success the message carries the count of files copied, here 30.
        Assert.Equal("30", response.Message);
        Assert.Equal("29", File.ReadAllText(Path.Combine(Common.InboxLocation, "29.txt")));
        Assert.False(File.Exists(Path.Combine(Common.InboxLocation, "old.txt")));
        Assert.Equal(30, Directory.GetFiles(_fixture.Folder("ResultsOut")).Length);
    }

    [Fact]
    public void UploadFile_MovesTheFileThroughTempWithTheConnectionConstructor()
    {
        var local = Path.Combine(Common.InboxLocation, "up.txt");
        File.WriteAllText(local, "order");

        // This test uses the url, user and password constructor instead of the settings one.
        var response = new MoveItDataAccess(_fixture.Url, MoveItFixture.User, MoveItFixture.Password).UploadFile(local, "OrdersIn");

        Assert.True(response.IsGood, response.Message);
        Assert.Equal("order", File.ReadAllText(Path.Combine(_fixture.Folder("OrdersIn"), "up.txt")));
        // An empty TEMP shows the file was moved out of it and not left behind.
        Assert.Empty(Directory.GetFiles(_fixture.Folder("TEMP")));
    }

    [Fact]
    public void DownloadFiles_FailsForAnUnknownFolder()
    {
        var response = new MoveItDataAccess(Common.Settings).DownloadFiles("NoSuchFolder", Common.InboxLocation);

        Assert.False(response.IsGood);
        Assert.Contains("Could not find the folder \"NoSuchFolder\"", response.Message);
    }
}
