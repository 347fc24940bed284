using Xunit;

public class StartupTests
{
    [Fact]
    public void FirstStartOpensTheSystemCheck()
    {
        using var server = new TestServer();
        string screen = new PlayerRun().Run(server.Url, "wait 2\nshow");
        Assert.Contains("-- EyeTrackingSystemCheck", screen);
    }
}
