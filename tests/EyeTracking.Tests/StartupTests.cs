/*
 * Drives the player against a TestServer and checks what the first screens do at start. With no
 * stored flags it opens the system check, and once certified it opens the login. With no server it
 * retries and then offers a retry/quit popup. It also covers the server's popup for a platform
 * without access, the optional and the forced update popups, and the fade-in of the tool scenes.
 * Each test reads the screens that `show` prints, each headed by "-- " and its scene's name, and
 * looks for paths, texts and buttons in them.
 */
using Xunit;

public class StartupTests
{
    const string Popup = "AlphaBackground/Background/";

    // A certified system check (its stored flags) for this player (or a new one), set through the development build's force button.
    static PlayerRun Certified(TestServer server, PlayerRun player = null)
    {
        // Reusing the given PlayerRun keeps the flags the force call stores, so that player's next
        // Run starts past the system check.
        player ??= new PlayerRun();
        player.Run(server.Url, "wait 2\ncall EyeTrackingSystemCheck.ForceSystemCheckTobiiConfigurationCertified", "--development");
        return player;
    }

    [Fact]
    public void FirstStartOpensTheSystemCheckAndOnceCertifiedTheLogin()
    {
        using var server = new TestServer();
        var player = new PlayerRun();
        // A new player has no stored flags, so its first screen is the system check; after
        // Certified the same player opens at the login.
        Assert.Contains("-- EyeTrackingSystemCheck", player.Run(server.Url, "wait 2\nshow"));
        Certified(server, player);
        Assert.Contains("-- EyeTrackingLogin", player.Run(server.Url, "wait 2\nshow"));
    }

    [Fact]
    public void WithNoServerItRetriesThenOffersRetryAndQuit()
    {
        string url = TestServer.UnusedUrl();

        using var player = new PlayerRun().Start(url);
        player.Send("wait 2\nshow");
        string screen = player.WaitFor("QuitButton");
        // Split yields one more piece than there are matches, so Length − 1 counts the failed
        // access attempts: six before the popup appears.
        Assert.Equal(6, screen.Split("HasPlatformGotAccess() Failed").Length - 1);
        Assert.Contains("ServerErrorPopup(Clone)/" + Popup + "RetryButton [button]", screen);

        // A server now answers on the URL that had none, its trailing slash trimmed, so Retry
        // reaches the system check.
        using (new TestServer("--urls", url.TrimEnd('/')))
        {
            player.Send("click ServerErrorPopup(Clone)/" + Popup + "RetryButton\nwait 2\nshow");
            Assert.Contains("-- EyeTrackingSystemCheck", player.WaitFor("-- EyeTrackingSystemCheck"));
        }

        // Once that server is disposed the URL is unanswered again, so a second player gets the
        // same popup and its Quit button ends the run.
        using var again = new PlayerRun().Start(url);
        again.Send("wait 2\nclick ServerErrorPopup(Clone)/" + Popup + "QuitButton");
        Assert.True(again.HasEnded());
    }

    [Fact]
    public void APlatformWithNoAccessGetsTheServersPopupAndOkQuits()
    {
        using var server = new TestServer("--GrantedPlatforms", "Windows");
        using var player = new PlayerRun().Start(server.Url);
        player.Send("wait 2\nshow");
        string screen = player.WaitFor("OkButton");
        Assert.Contains("Title \"PLATFORM NOT SUPPORTED\"", screen);
        // With only Windows granted, this player gets the server's popup in place of the system
        // check, and its Ok ends the run.
        Assert.DoesNotContain("-- EyeTrackingSystemCheck", screen);
        player.Send(UserHomeSteps.Ok);
        Assert.True(player.HasEnded());
    }

    [Fact]
    public void AnUpToDateVersionShowsNoUpdatePopup()
    {
        using var server = new TestServer();
        string screen = Certified(server).Run(server.Url, "wait 2\nshow");
        Assert.Contains("-- EyeTrackingLogin", screen);
        Assert.DoesNotContain("UpdatePopup", screen);
    }

    [Fact]
    public void AnOlderVersionMayDismissTheUpdatePopup()
    {
        using var server = new TestServer("--CurrentVersion", "1.08.000");
        string screen = Certified(server).Run(server.Url, "wait 2\nshow\nclick UpdatePopup(Clone)/" + Popup + "DismissButton\nwait 1\nshow");
        // The last login header marks the screen after the dismiss click: the dismiss button must
        // appear before it and no update popup after it.
        int dismissed = screen.LastIndexOf("-- EyeTrackingLogin");
        Assert.Contains("UpdatePopup(Clone)/" + Popup + "DismissButton [button]", screen.Substring(0, dismissed));
        Assert.DoesNotContain("UpdatePopup", screen.Substring(dismissed));
    }

    [Fact]
    public void AVersionBelowTheMinimumMustUpdateAndUpdateQuits()
    {
        using var server = new TestServer("--MinimumVersion", "9.0");
        PlayerRun certified = Certified(server);
        // Started from the certified player, so the check is skipped and the update popup is what
        // stands before the login. Below the minimum it has no dismiss button, and Update opens
        // the download page and ends the run.
        using var player = certified.Start(server.Url);
        player.Send("wait 2\nshow");
        string screen = player.WaitFor("UpdateButton");
        Assert.DoesNotContain("DismissButton", screen);
        player.Send("click UpdatePopup(Clone)/" + Popup + "UpdateButton");
        Assert.True(player.HasEnded());
        Assert.Contains("OpenURL: https://portal.service.example/downloads/eye-tracking", player.Output);
    }

    [Theory]
    [InlineData("HeadPoseTest")]
    [InlineData("ReportFileGenerator")]
    public void ToolScenesOpenAndFadeIn(string scene)
    {
        using var server = new TestServer();
        // There are two shows one second apart. The first still holds the GameSystem canvas. The
        // second, found with LastIndexOf after the first header, no longer does.
        string screen = new PlayerRun().Run(server.Url, "show\nwait 1\nshow", "--scene", scene);
        int faded = screen.LastIndexOf("-- " + scene);
        Assert.True(faded > screen.IndexOf("-- " + scene));
        Assert.Contains("GameSystem(Clone)/m_canvas", screen.Substring(0, faded));
        Assert.DoesNotContain("GameSystem(Clone)/m_canvas", screen.Substring(faded));
    }
}
