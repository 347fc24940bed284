using System.Text.RegularExpressions;

// The user's way to a session's checklist (login, participant found by ID, user home, new session),
// shared by the user home and assessment tests.
static class UserHomeSteps
{
    public const string Rows = "UserHome/fullMenuRoot/assessmentSession/assessmentChecklistContainer/";
    public const string Ok = "click GeneralPopup(Clone)/AlphaBackground/Background/OkButton\n";
    public const string Done = "/TickArea/Tick [colour RGBA(0.000, 1.000, 0.000, 1.000)]";
    public const string NotDone = "/TickArea/Tick [colour RGBA(0.500, 0.500, 0.500, 1.000)]";
    // The development build's force button for the instructions.
    public const string Prepared = "call EyeTrackingUserHome.ForceInstructionsDone\nwait 0.5\n";

    // A new session of the type at that place in the type dropdown (1 initial standard, 4 smooth pursuit, 6 sport).
    public static string NewSession(int type = 1) => "call EyeTrackingUserHome.TakeAssessment\nwait 0.5\ncall ViewAssessmentsManager.StartNewSessionForUser\nwait 0.5\n"
        + $"set ViewAssessmentsManager.typeSelectorDropdown {type}\ncall ViewAssessmentsManager.StartNewSessionWithAssessmentType\nwait 1\n";

    // Login, then the participant found by ID: the user home.
    public static string Home(string participant, string email = "mentor@example.test", string password = "Mentor#2026") =>
        $"wait 1\nset EyeTrackingLogin.emailField {email}\nset EyeTrackingLogin.passwordField {password}\ncall EyeTrackingLogin.Login\nwait 1\n" + Find(participant);

    public static string Find(string participant) =>
        $"call EyeTrackingSearchHub.FindUserWithUserID\nwait 0.5\nset UserIDPopup.userIdField {participant}\ncall UserIDPopup.ContinueProcess\nwait 1\n";

    // The development build from the login, its screens as `show` printed them, each starting with its scene's name.
    public static string[] Screens(TestServer server, string commands) =>
        Regex.Split(new PlayerRun().Run(server.Url, commands, "--development", "--scene", "EyeTrackingLogin"), "^-- ", RegexOptions.Multiline)[1..];
}
