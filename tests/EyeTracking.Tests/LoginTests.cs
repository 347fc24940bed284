/*
 * Drives the player process through the eye-tracking login and account-search screens, with a
 * fresh TestServer in each test. Each test feeds the player one command script and asserts on the
 * screen dumps it prints. A script is built from the shared Login() and Ok steps plus set, call,
 * key, click, wait and show lines. The asserts read the screens array in the order of the script's
 * show commands.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static UserHomeSteps;

public class LoginTests
{
    /// <summary>
    /// Path of a search-result row in the dump; tests append a child name, such as
    /// /SelectUserButton, to reach a control in that row.
    /// </summary>
    const string Entry = "SearchAccounts/searchEyeTrackingAccountsPopup/searchEyeTrackingAccountsContainer/SearchEyeTrackingAccountsEntry";

    [Fact]
    public void WrongPasswordShowsServerMessageAndOkGivesTheFieldsBack()
    {
        using var server = new TestServer();
        // After Ok dismisses the wrong-password message, the correct password goes into the same
        // form and Return submits it, so the second show proves the fields came back usable.
        string[] screens = Screens(new PlayerRun().Run(server.Url,
            Login(password: "Wrong#1") + "show\n" + Ok + "set EyeTrackingLogin.passwordField Mentor#2026\nkey Return\nwait 1\nshow",
            "--scene", "EyeTrackingLogin"));
        Assert.Contains("Title \"LOGIN PROBLEM\"", screens[0]);
        Assert.Contains("Content \"The password is incorrect.\"", screens[0]);
        Assert.StartsWith("EyeTrackingSearchHub", screens[1]);
    }

    [Fact]
    public void RememberMeKeepsTheEmailButNeverStoresThePassword()
    {
        using var server = new TestServer();
        // One PlayerRun keeps one PrefsPath, so the second Run below starts with the prefs the
        // first Run saved.
        var player = new PlayerRun();
        // Without --scene the player starts from its first screen, and the development build's
        // calls force the system check through to login. The Replace puts the remember-me toggle
        // on before each call line of the Login script, so it is set before the form is submitted.
        player.Run(server.Url, "wait 2\ncall EyeTrackingSystemCheck.ForceSystemCheckTobiiConfigurationCertified\ncall EyeTrackingSystemCheck.GoToLoginScreen\n"
            + Login().Replace("call", "set EyeTrackingLogin.rememberMeObj on\ncall"), "--development");
        // The raw prefs file is searched, so the password may appear under no key at all.
        Assert.DoesNotContain("Mentor#2026", File.ReadAllText(player.PrefsPath));
        string[] screens = Screens(player.Run(server.Url, "wait 2\nshow\nset EyeTrackingLogin.passwordField Mentor#2026\nkey Return\nwait 1\nshow"));
        Assert.Contains("Login/emailField [input \"mentor@example.test\"]", screens[0]);
        // The email comes back but the password does not, which is why the script types the
        // password again before Return.
        Assert.Contains("Login/passwordField [input \"\"]", screens[0]);
        Assert.Contains("Login/rememberMeObj [x]", screens[0]);
        Assert.StartsWith("EyeTrackingSearchHub", screens[1]);
    }

    [Fact]
    public void ForgottenPasswordAndSupportOpenTheirLinks()
    {
        using var server = new TestServer();
        string output = new PlayerRun().Run(server.Url, "wait 1\ncall EyeTrackingLogin.OpenForgottenPasswordLink\ncall EyeTrackingLogin.OpenSupportLink", "--scene", "EyeTrackingLogin");
        // \S+ accepts any base URL; only the path ending and the newline after it are checked.
        Assert.Matches("OpenURL: \\S+/forgotten-password\n", output);
        Assert.Matches("OpenURL: \\S+/support\n", output);
    }

    [Fact]
    public void ForgottenPasswordWithoutALinkShowsThePopup()
    {
        // Sets the forgotten-password link to NOT_SET_YET; the popup must then appear instead of
        // any OpenURL.
        using var server = new TestServer("--AppLinks:EYE_TRACKING:forgottenPasswordURL", "NOT_SET_YET");
        string output = new PlayerRun().Run(server.Url, "wait 1\ncall EyeTrackingLogin.OpenForgottenPasswordLink\nshow", "--scene", "EyeTrackingLogin");
        Assert.Contains("Title \"FORGOTTEN PASSWORD\"", output);
        Assert.DoesNotContain("OpenURL", output);
    }

    [Fact]
    public void SearchPagesAndTestAccounts()
    {
        using var server = new TestServer();
        // The four shows are the first page, the page after paging right, the list with test
        // accounts on, and the list with them off again. Each time the toggle is set before
        // TestAccountsToggleProcess is called.
        string[] screens = Screens(new PlayerRun().Run(server.Url, Login() + "call EyeTrackingSearchHub.SearchForUser\nwait 0.5\nshow\n"
            + "call SearchEyeTrackingAccountsManager.PageRightAction\nwait 0.5\nshow\n"
            + "set SearchEyeTrackingAccountsManager.testAccountsToggle on\ncall SearchEyeTrackingAccountsManager.TestAccountsToggleProcess\nwait 0.5\nshow\n"
            + "set SearchEyeTrackingAccountsManager.testAccountsToggle off\ncall SearchEyeTrackingAccountsManager.TestAccountsToggleProcess\nwait 0.5\nshow",
            "--scene", "EyeTrackingLogin"));
        Assert.Contains("pageNumbersText \"Page 1 / 2\"", screens[0]);
        // Page one of two holds ten rows.
        Assert.Equal(10, Regex.Matches(screens[0], "UserID/Text").Count);
        Assert.Contains("UserID/Text \"P-2013\"", screens[1]);
        // P-2001 sits on page one, so its absence proves the page changed.
        Assert.DoesNotContain("UserID/Text \"P-2001\"", screens[1]);
        Assert.Contains("UserID/Text \"P-2090\"", screens[2]);
        Assert.Contains("UserID/Text \"P-2013\"", screens[3]);
        // Turning test accounts off drops P-2090 again but keeps the other accounts.
        Assert.DoesNotContain("P-2090", screens[3]);
    }

    [Fact]
    public void SearchByKeywordThenSelectingTheRowOpensTheUserHome()
    {
        using var server = new TestServer();
        // Return applies the keyword, then the select button of the only row is clicked.
        string[] screens = Screens(new PlayerRun().Run(server.Url, Login() + "call EyeTrackingSearchHub.SearchForUser\nwait 0.5\n"
            + "set SearchEyeTrackingAccountsManager.searchKeywordInputField cara\nkey Return\nwait 0.5\nshow\n"
            + "click " + Entry + "/SelectUserButton\nwait 1\nshow", "--scene", "EyeTrackingLogin"));
        Assert.Single(Regex.Matches(screens[0], "UserID/Text"));
        Assert.Contains("Name/Text \"Cara Cole\"", screens[0]);
        Assert.StartsWith("EyeTrackingUserHome", screens[1]);
        Assert.Contains("Name: Cara Cole", screens[1]);
        Assert.Contains("GUID: P-2003", screens[1]);
    }

    [Fact]
    public void SearchMatchingNobodyShowsAnEmptyList()
    {
        using var server = new TestServer();
        string screen = Screens(new PlayerRun().Run(server.Url, Login() + "call EyeTrackingSearchHub.SearchForUser\nwait 0.5\n"
            + "set SearchEyeTrackingAccountsManager.searchKeywordInputField zzz\nkey Return\nwait 0.5\nshow", "--scene", "EyeTrackingLogin"))[0];
        Assert.Contains("pageNumbersText \"No search results found\"", screen);
        // With no results, the paging buttons and rows are absent from the dump altogether.
        Assert.DoesNotContain("pageLeftButton", screen);
        Assert.DoesNotContain("pageRightButton", screen);
        Assert.DoesNotContain("SearchEyeTrackingAccountsEntry", screen);
    }

    [Fact]
    public void FindByIDOpensTheUserHomeOrSaysNotFound()
    {
        using var server = new TestServer();
        // P-9999 is tried first, and Ok closes the not-found message so the same popup can take
        // P-2013.
        string[] screens = Screens(new PlayerRun().Run(server.Url, Login() + "call EyeTrackingSearchHub.FindUserWithUserID\nwait 0.2\n"
            + "set UserIDPopup.userIdField P-9999\ncall UserIDPopup.ContinueProcess\nwait 0.5\nshow\n" + Ok
            + "set UserIDPopup.userIdField P-2013\ncall UserIDPopup.ContinueProcess\nwait 1\nshow", "--scene", "EyeTrackingLogin"));
        Assert.Contains("Content \"User ID not found - please check the User ID field and try again\"", screens[0]);
        Assert.StartsWith("EyeTrackingUserHome", screens[1]);
        Assert.Contains("Name: Mia Moss", screens[1]);
        Assert.Contains("GUID: P-2013", screens[1]);
    }

    [Fact]
    public void LogoutReturnsToTheLoginScreenWithTheTrackerRunning()
    {
        using var server = new TestServer();
        // The tracker is switched off only after logout and show; its connection-lost message is
        // then expected in the text Screens gives for that show.
        string output = new PlayerRun().Run(server.Url, Login() + "call EyeTrackingSearchHub.Logout\nwait 1\nshow\ntracker off\nwait 0.1", "--scene", "EyeTrackingLogin");
        string screen = Screens(output)[0];
        Assert.StartsWith("EyeTrackingLogin", screen);
        // Logout leaves the email field empty.
        Assert.Contains("Login/emailField [input \"\"]", screen);
        Assert.Contains("Eye tracker connection lost, reconnecting", screen);
    }
}
