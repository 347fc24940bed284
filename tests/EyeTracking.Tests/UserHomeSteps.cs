using System.Text.RegularExpressions;

// The user's steps shared by the tests: login, the participant found by ID, the user home, a new session,
// its checklist's rows and the gaze scripts of its tests.
static class UserHomeSteps
{
    public const string Rows = "UserHome/fullMenuRoot/assessmentSession/assessmentChecklistContainer/";
    public const string Ok = "click GeneralPopup(Clone)/AlphaBackground/Background/OkButton\n";
    public const string Done = "/TickArea/Tick [colour RGBA(0.000, 1.000, 0.000, 1.000)]";
    public const string NotDone = "/TickArea/Tick [colour RGBA(0.500, 0.500, 0.500, 1.000)]";
    // The development build's force button for the instructions.
    public const string Prepared = "call EyeTrackingUserHome.ForceInstructionsDone\nwait 0.5\n";
    // The instructions, the calibration and its test marked done by the force buttons: the session's tests may start.
    public const string Ready = Prepared + "call EyeTrackingUserHome.ForceCalibrationDone\ncall EyeTrackingUserHome.ForceTestCalibrationDone\n";

    // The user home's assessments list, then its new session button: the type popup.
    public const string Assessments = "call EyeTrackingUserHome.TakeAssessment\nwait 0.5\n";
    public const string NewSessionTypes = Assessments + "call ViewAssessmentsManager.StartNewSessionForUser\nwait 0.5\n";

    // A new session of the type at that place in the type dropdown (1 initial standard, 4 smooth pursuit, 6 sport).
    public static string NewSession(int type = 1) => NewSessionTypes
        + $"set ViewAssessmentsManager.typeSelectorDropdown {type}\ncall ViewAssessmentsManager.StartNewSessionWithAssessmentType\nwait 1\n";

    // The checklist row's button (INSTRUCTIONS, HORIZONTAL_TEST, ...), which starts its step.
    public static string Row(string step) => "click " + Rows + step + "_CHECKLIST_ITEM/ActionButton\n";

    public static string Login(string email = "mentor@example.test", string password = "Mentor#2026") =>
        $"wait 1\nset EyeTrackingLogin.emailField {email}\nset EyeTrackingLogin.passwordField {password}\ncall EyeTrackingLogin.Login\nwait 1\n";

    // Login, then the participant found by ID: the user home.
    public static string Home(string participant, string email = "mentor@example.test", string password = "Mentor#2026") => Login(email, password) + Find(participant);

    public static string Find(string participant) =>
        $"call EyeTrackingSearchHub.FindUserWithUserID\nwait 0.5\nset UserIDPopup.userIdField {participant}\ncall UserIDPopup.ContinueProcess\nwait 1\n";

    // The saccade tests' practice: stare at the centre, left, right and centre targets in time; with show, its
    // finish text is shown; then the test opens. Target k of a saccade test shows 457 + 61k frames after its scene
    // opens; a gaze step below comes 12 frames after its target (a 0.23 s reaction as recorded).
    public static string Practice(bool show = false) =>
        "gaze 0.5 0.5\nwait 14.2\ngaze 0.25 0.5\nwait 0.7\ngaze 0.75 0.5\nwait 0.7\ngaze 0.5 0.5\nwait 0.7\n" + (show ? "show\n" : "") + "wait 5.3333\n";

    // Nine targets: centre, then the two sides in turn; the second reaction slow, the third landing past its target
    // and the fourth short of it (each then corrected), the rest on time. With show, the first target is shown.
    // It ends at the last gaze step, the test still running.
    static string Saccades(bool show, string a, string b, string past, string shortOf) =>
        $"wait 7.8\n{(show ? "show\n" : "")}wait 1.0333\ngaze {a}\nwait 1.2167\ngaze {b}\nwait 0.8167\ngaze {past}\nwait 0.4\ngaze {a}\nwait 0.6167\ngaze {shortOf}\nwait 0.4\ngaze {b}\n" +
        $"wait 0.6167\ngaze {a}\nwait 1.0167\ngaze {b}\nwait 1.0167\ngaze {a}\nwait 1.0167\ngaze {b}\n";

    public static string HorizontalSaccades(bool show = false) => Saccades(show, "0.25 0.5", "0.75 0.5", "0.15 0.5", "0.6 0.5");

    public static string VerticalSaccades(bool show = false) => Saccades(show, "0.5 0.75", "0.5 0.25", "0.5 0.85", "0.5 0.4");

    // The centre gaze test: the gaze 0.05 off the centre, then 0.1 (ends at the last gaze step, the test still running).
    public const string CentreGaze = "wait 7.6\ngaze 0.55 0.5\nwait 5\ngaze 0.5 0.6\n";

    // The reading test started with the space key and its first passage read in about six seconds, ended with the
    // space key; with show, the start button and the passage are shown.
    public static string FirstPassage(bool show = false) => "wait 1.5\nkey Space\nwait 0.5\n" + (show ? "show\n" : "") + "gaze 0.25 0.25\nwait 1.7\n"
        + (show ? "show\n" : "") + "gaze 0.3 0.4\nwait 3\ngaze 0.6 0.6\nwait 2\ngaze 0.75 0.75\nwait 1\nkey Space\nwait 1\n";

    // The development build from the login: all it printed, or its screens as `show` printed them, each starting with its scene's name.
    public static string Output(TestServer server, string commands) => new PlayerRun().Run(server.Url, commands, "--development", "--scene", "EyeTrackingLogin");

    public static string[] Screens(TestServer server, string commands) => Screens(Output(server, commands));

    public static string[] Screens(string output) => Regex.Split(output, "^-- ", RegexOptions.Multiline)[1..];
}
