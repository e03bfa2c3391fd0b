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
        File.WriteAllText(Path.Combine(_fixture.Folder("ResultsOut"), "one.txt"), "1");
        File.WriteAllText(Path.Combine(_fixture.Folder("ResultsOut"), "two.txt"), "22");
        var access = new MoveItDataAccess(Common.Settings);

        var response = access.DownloadFiles("ResultsOut", Common.InboxLocation);

        Assert.True(response.IsGood);
        Assert.Equal("2", response.Message);
        Assert.Equal("22", File.ReadAllText(Path.Combine(Common.InboxLocation, "two.txt")));
        Assert.Equal(2, Directory.GetFiles(_fixture.Folder("ResultsOut")).Length);
    }

    [Fact]
    public void DownloadFiles_FailsForAnUnknownFolder()
    {
        var response = new MoveItDataAccess(Common.Settings).DownloadFiles("NoSuchFolder", Common.InboxLocation);

        Assert.False(response.IsGood);
        Assert.Contains("Could not find the folder \"NoSuchFolder\"", response.Message);
    }
}
