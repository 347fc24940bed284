/*
 * Runs the system check the way a user does and reads its checklist from the screens `show`
 * prints: which rows appear, whether each row's tick is done, and which buttons exist. Rows are
 * named by their step and reached through Tick and Action. Most tests use the development build's
 * force and debug buttons to skip the real installer steps. The install and uninstall tests
 * instead wait out the installer in real time through Installer. Screens splits the output on the
 * system check's header, so piece 0 holds whatever came before the first shown screen and piece 1
 * is the first `show`.
 */
using System.Linq;
using System.Threading;
using Xunit;

// The system check, run as a user does; a row's tick colour says done or not done.
public class SystemCheckTests
{
    const string Rows = "SystemCheck/systemCheckChecklistContainer/";
    /// <summary>
    /// Force nests inside the first debug button collection, so every force button path starts with
    /// DebugButtons.
    /// </summary>
    const string DebugButtons = "SystemCheck/debugButtonsCollections[0]/", Force = DebugButtons + "ForceButtons/";
    /// <summary>
    /// Appended to a Tick path, each assertion matches the whole printed line, path and colour
    /// together, so a row passes only with exactly this colour.
    /// </summary>
    const string Done = " [colour RGBA(0.000, 1.000, 0.000, 1.000)]", NotDone = " [colour RGBA(0.500, 0.500, 0.500, 1.000)]";
    /// <summary>
    /// Step names as they appear in row paths; for example, Tick(Services) gives
    /// SystemCheck/systemCheckChecklistContainer/TOBII_SERVICES_INSTALLED_CHECKLIST_ITEM/TickArea/Tick.
    /// </summary>
    const string Services = "TOBII_SERVICES_INSTALLED", ConfigApp = "TOBII_CONFIGURATION_APP_INSTALLED", Certified = "TOBII_CONFIGURATION_CERTIFIED";

    static string Tick(string step) => Rows + step + "_CHECKLIST_ITEM/TickArea/Tick";
    static string Action(string step) => Rows + step + "_CHECKLIST_ITEM/TextArea/ActionButton";
    /// <summary>
    /// The header is split off with its newline, so piece 0 is anything printed before the first
    /// shown screen and the shown screens start at 1.
    /// </summary>
    static string[] Screens(string output) => output.Split("-- EyeTrackingSystemCheck\n");

    // The installer stand-in runs in real time while the user reads the loading popup.
    static void Installer(PlayerRun.Session player)
    {
        // Waiting for the loading popup first makes the sleep begin only once the install or
        // uninstall is under way, before the next commands are sent.
        player.WaitFor("LoadingPopup(Clone)");
        Thread.Sleep(500);
    }

    [Fact]
    public void FirstStartShowsTheChecklist()
    {
        using var server = new TestServer();
        // With no stored flags, only the version row and the services row exist. The later rows,
        // the login button and the uninstall button stay absent until earlier steps are done.
        string screen = new PlayerRun().Run(server.Url, "wait 2\nshow");
        Assert.Contains(Tick("APP_VERSION_UP_TO_DATE") + Done, screen);
        Assert.Contains(Tick(Services) + NotDone, screen);
        Assert.Contains(Action(Services) + "/Text \"Install\"", screen);
        Assert.DoesNotContain(Rows + ConfigApp + "_CHECKLIST_ITEM/", screen);
        Assert.DoesNotContain(Rows + Certified + "_CHECKLIST_ITEM/", screen);
        Assert.DoesNotContain("loginButton", screen);
        Assert.DoesNotContain("UninstallServicesButton", screen);
    }

    [Fact]
    public void InstallingServicesTicksTheRowAndStartsTheTrackerAgain()
    {
        using var server = new TestServer();
        using var player = new PlayerRun().Start(server.Url);
        player.Send($"wait 2\nclick {Action(Services)}\nwait 1\nshow");
        Installer(player);
        player.Send($"wait 2.5\nshow\n{UserHomeSteps.Ok}wait 0.5\nshow\nquit");
        // Piece 1 is during installation, with the loading popup and no tracker. Piece 2 is the
        // result popup after 2.5 s. Piece 3 comes after Ok, with the row ticked and the tracker
        // singleton present.
        string[] screens = Screens(player.Finish());
        Assert.Contains("LoadingPopup(Clone)", screens[1]);
        Assert.DoesNotContain("ZingTobiiEyeTracker", screens[1]);
        Assert.Contains("Content \"Tobii Services installation attempted\"", screens[2]);
        Assert.Contains(Tick(Services) + Done, screens[3]);
        Assert.Contains("ZingTobiiEyeTracker (Singleton)", screens[3]);
    }

    [Fact]
    public void ConfigurationAppIsFoundByItselfLinkedAndOpened()
    {
        using var server = new TestServer();
        // Forcing services is enough for the configuration app row to tick by itself. The action
        // buttons must then be shown through the debug button before the install and open popups
        // can be clicked.
        string output = new PlayerRun().Run(server.Url,
            $"wait 2\nclick {Force}forceTobiiServicesInstallButton\nwait 0.5\nshow\n" +
            $"click {DebugButtons}ShowActionButtonsButton\nclick {Action(ConfigApp)}\nclick SystemCheck/tobiiConfigurationInstallPopup/InstallButton\n" +
            $"click {Action(Certified)}\nclick SystemCheck/tobiiConfigurationCertifyPopup/OpenButton\nwait 0.5", "--development");
        Assert.Contains(Tick(ConfigApp) + Done, Screens(output)[1]);
        // The install popup's button opens the server's tracker configuration download path.
        Assert.Contains("OpenURL: " + server.Url + "downloads/tracker-configuration/macos", output);
        Assert.Contains("tracker configuration app opened (stand-in)", output);
    }

    [Fact]
    public void CertifyingShowsLoginAndTheNextStartGoesStraightToLogin()
    {
        using var server = new TestServer();
        var player = new PlayerRun();
        // The same PlayerRun is reused, so the restart below sees the certified flag and goes
        // straight to the login.
        string output = player.Run(server.Url,
            $"wait 2\nclick {Force}forceTobiiServicesInstallButton\nwait 0.5\nshow\nclick {Action(Certified)}\n" +
            "click SystemCheck/tobiiConfigurationCertifyPopup/CertifyButton\nwait 0.5\nshow\nclick SystemCheck/loginButton\nwait 0.5\nshow", "--development");
        string[] screens = Screens(output);
        // Before certifying there is no login button; piece 2 is the screen after the certify
        // popup's button.
        Assert.DoesNotContain("SystemCheck/loginButton", screens[1]);
        Assert.Contains(Tick(Certified) + Done, screens[2]);
        Assert.Contains("SystemCheck/loginButton [button]", screens[2]);
        Assert.Contains("-- EyeTrackingLogin", output);
        string restart = player.Run(server.Url, "wait 2\nshow");
        Assert.Contains("-- EyeTrackingLogin", restart);
        Assert.DoesNotContain("-- EyeTrackingSystemCheck", restart);
    }

    [Fact]
    public void RerunClearsTheStepsAndReloadsTheChecklist()
    {
        using var server = new TestServer();
        // Confirming the rerun popup clears the forced steps. The configuration app row, ticked
        // before, is gone afterwards, and services is not done again.
        string[] screens = Screens(new PlayerRun().Run(server.Url,
            $"wait 2\nclick {Force}forceTobiiServicesInstallButton\nwait 0.5\nshow\nclick SystemCheck/rerunSystemCheckButton\n" +
            "click SystemCheck/rerunSystemCheckPopup/RerunButton\nwait 1\nshow", "--development"));
        Assert.Contains(Tick(ConfigApp) + Done, screens[1]);
        Assert.Contains(Tick(Services) + NotDone, screens[2]);
        Assert.DoesNotContain(Rows + ConfigApp + "_CHECKLIST_ITEM/", screens[2]);
    }

    [Fact]
    public void UninstallingServicesResetsTheChecklist()
    {
        using var server = new TestServer();
        using var player = new PlayerRun().Start(server.Url, "--development");
        player.Send($"wait 2\nclick {Force}forceTobiiServicesInstallButton\nwait 0.5\nclick {DebugButtons}UninstallServicesButton\nshow");
        Installer(player);
        player.Send($"wait 3\nshow\n{UserHomeSteps.Ok}wait 1\nshow\nquit");
        // Skip(1) drops the text before the first screen. Here 0 is during the uninstall, 1 is the
        // result popup after 3 s with the row still ticked, and 2 is after Ok, with the row reset.
        string[] screens = Screens(player.Finish()).Skip(1).ToArray();
        Assert.Contains("Content \"Tobii Services uninstallation attempted\"", screens[1]);
        Assert.Contains(Tick(Services) + Done, screens[1]);
        Assert.Contains(Tick(Services) + NotDone, screens[2]);
    }

    [Fact]
    public void ForceButtonsShowStepByStepAndCompleteTheChecklist()
    {
        using var server = new TestServer();
        // Piece 1 is before any force click: only the services force button is offered, and the
        // certified one appears once services is forced.
        string[] screens = Screens(new PlayerRun().Run(server.Url,
            $"wait 2\nshow\nclick {Force}forceTobiiServicesInstallButton\nwait 0.5\nclick {Force}forceTobiiConfigurationCertifiedButton\nwait 0.5\nshow", "--development"));
        Assert.Contains(Force + "forceTobiiServicesInstallButton [button]", screens[1]);
        Assert.DoesNotContain("forceTobiiConfigurationCertifiedButton", screens[1]);
        Assert.Contains(Tick(Certified) + Done, screens[2]);
        Assert.Contains("SystemCheck/loginButton [button]", screens[2]);
    }

    [Fact]
    public void StagingAndProductionKeepTheirOwnSteps()
    {
        using var server = new TestServer();
        // Services forced first shows not done after the staging button and done again after the
        // production button, so each keeps its own steps.
        string[] screens = Screens(new PlayerRun().Run(server.Url,
            $"wait 2\nclick {Force}forceTobiiServicesInstallButton\nwait 0.5\nclick SystemCheck/stagingButton\nwait 0.5\nshow\n" +
            "click SystemCheck/productionButton\nwait 0.5\nshow", "--development"));
        Assert.Contains(Tick(Services) + NotDone, screens[1]);
        Assert.Contains(Tick(Services) + Done, screens[2]);
    }
}
