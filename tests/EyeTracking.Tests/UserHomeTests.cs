/*
 * Drives the development build from the login through the user home, using the UserHomeSteps
 * command strings. It covers logging in, finding a participant, listing and starting sessions, the
 * instructions, calibration, the test-eye-tracking view, the position guide, losing the tracker
 * and continuing a session. Some tests first create a session through the server's HTTP endpoints
 * with SessionWith, so the player finds it already uploaded. Each test takes the screens that
 * `show` printed, in order and headed by their scene's name, and checks paths, texts and tick
 * colours in them.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;
using static UserHomeSteps;

public class UserHomeTests
{
    /// <summary>
    /// The path of a listed session's row in the assessments popup; the assertions append its child
    /// paths.
    /// </summary>
    const string Entry = "UserHome/fullMenuRoot/ViewAssessments/viewAssessmentsManagerPopup/assessmentsInfoContainer/AssessmentEntry";

    static async Task<string> Post(TestServer server, string endpoint, Dictionary<string, string> fields)
    {
        // Each field goes as a multipart form part named by its key; the reply body is returned as
        // text, since PostAsync does not throw on an error status.
        var form = new MultipartFormDataContent();
        foreach (var f in fields) form.Add(new StringContent(f.Value), f.Key);
        using var client = new HttpClient();
        return await (await client.PostAsync(server.Url + "cortex/1/EyeTracking/" + endpoint, form)).Content.ReadAsStringAsync();
    }

    // A session of the standard type for P-2002, its instructions done and these tests uploaded
    // (a trailing 2 marks the second reading passage, told by its round index).
    static async Task SessionWith(TestServer server, params string[] tests)
    {
        // The new session's GUID comes from the sessionGUID property of the JSON reply and ties
        // every later post to that session.
        string guid = JsonDocument.Parse(await Post(server, "AddNewAssessmentSessionInfo.php",
            new() { ["userID"] = "P-2002", ["logType"] = "zing", ["assessmentType"] = "0" })).RootElement.GetProperty("sessionGUID").GetString();
        await Post(server, "UpdateAssessmentSessionInfo.php", new() { ["userID"] = "P-2002", ["sessionGUID"] = guid, ["key"] = "instructions_done", ["value"] = "true" });
        // There is one upload per test name, each with its own assessmentGUID A-0, A-1 and so on.
        // For "Assessment_Reading2", TrimEnd gives the test type "Assessment_Reading" and the raw
        // data's reading round index becomes 1; for the others it is 0.
        for (int i = 0; i < tests.Length; i++)
            await Post(server, "PostEyeTrackingAssessmentData.php", new()
            {
                ["sessionGUID"] = guid, ["userID"] = "P-2002", ["mentorID"] = "M-1001", ["assessmentGUID"] = "A-" + i, ["testType"] = tests[i].TrimEnd('2'),
                ["rawData"] = "{\"m_currentReadingRoundIndex\": " + (tests[i].EndsWith("2") ? 1 : 0) + "}", ["rawDataFilename"] = i + "-raw.json",
                ["reportDataFilename"] = i + "-report.json", ["reportData"] = "{}",
            });
    }

    [Fact]
    public async Task ViewAssessmentsListsTheSessionsOrNone()
    {
        using var server = new TestServer();
        await SessionWith(server, "Assessment_Reading");
        // Two screens result: P-2002's list with the session posted above, then, after going back
        // to the search hub, P-2001's list, which has none.
        string[] screens = Screens(server, Home("P-2002") + Assessments + "show\n"
            + "call EyeTrackingUserHome.CloseUserHomeAndGoToSearchHub\nwait 0.5\n" + Find("P-2001") + Assessments + "show");
        // Only the date's shape is checked: two-digit day and month, a four-digit year, then
        // hour:minute.
        Assert.Matches(Entry + "/DateTime/Text \"\\d\\d/\\d\\d/\\d{4} \\d\\d:\\d\\d\"", screens[0]);
        Assert.Contains(Entry + "/AssessmentType/Text \"Initial Standard Assessment\"", screens[0]);
        Assert.Contains(Entry + "/Status/OpenButton/Text \"Continue\"", screens[0]);
        Assert.Contains(Entry + "/AssessmentData/ResultsButton [button]", screens[0]);
        Assert.Contains(Entry + "/AssessmentData/ReportButton [button]", screens[0]);
        // The container is printed with nothing after its path, and no entry line follows it.
        Assert.Contains("viewAssessmentsManagerPopup/assessmentsInfoContainer\n", screens[1]);
        Assert.DoesNotContain("AssessmentEntry", screens[1]);
    }

    [Fact]
    public void NewSessionRefusesNoTypeThenOpensTheChosenTypesChecklist()
    {
        using var server = new TestServer();
        // Starting with the dropdown still at 0 ("---") gives the SELECT TYPE popup. After Ok,
        // index 4 in the listed options (--- 0, Initial Standard 1, Six Month 2, Additional
        // Standard 3, Smooth Pursuit 4) opens that type's checklist: a smooth pursuit row and no
        // reading row.
        string[] screens = Screens(server, Home("P-2001") + NewSessionTypes + "call ViewAssessmentsManager.StartNewSessionWithAssessmentType\nshow\n" + Ok
            + "set ViewAssessmentsManager.typeSelectorDropdown 4\ncall ViewAssessmentsManager.StartNewSessionWithAssessmentType\nwait 1\nshow");
        Assert.Contains("[dropdown ---|Initial Standard Assessment|Six Month Assessment|Additional Standard Assessment|Smooth Pursuit Assessment|"
            + "Standard Assessment with Smooth Pursuit|Sport Assessment with Smooth Pursuit = 0]", screens[0]);
        Assert.Contains("Title \"SELECT TYPE\"", screens[0]);
        Assert.Contains(Rows + "INSTRUCTIONS_CHECKLIST_ITEM/TextArea/Text \"Instructions\"", screens[1]);
        Assert.Contains(Rows + "SMOOTH_PURSUIT_AUDITORY_VISUAL_TEST_CHECKLIST_ITEM", screens[1]);
        Assert.DoesNotContain("READING_TEST", screens[1]);
    }

    [Fact]
    public void MentorWithNoPermittedTypeGetsThePermissionsPopup()
    {
        using var server = new TestServer();
        // Logged in as a mentor with no permitted type, the new session button brings the
        // permissions popup instead of the type dropdown.
        string[] screens = Screens(server, Home("P-4001", "nobody@example.test", "Nobody#2026") + NewSessionTypes + "show");
        Assert.Contains("Title \"ASSESSMENT PERMISSIONS ERROR\"", screens[0]);
        Assert.DoesNotContain("typeSelectorDropdown", screens[0]);
    }

    [Fact]
    public void InstructionsOfANewSessionPlayThenShowDone()
    {
        using var server = new TestServer();
        // Half a second after the row's click, the instructions scene is showing. Four seconds
        // later the user home is back, with the row ticked and the calibration row offered.
        string[] screens = Screens(server, Home("P-2001") + NewSession() + Row("INSTRUCTIONS") + "wait 0.5\nshow\nwait 4\nshow");
        Assert.StartsWith("PreAssessmentInstructions", screens[0]);
        Assert.StartsWith("EyeTrackingUserHome", screens[1]);
        Assert.Contains(Rows + "INSTRUCTIONS_CHECKLIST_ITEM" + Done, screens[1]);
        Assert.Contains(Rows + "CALIBRATE_EYE_TRACKER_CHECKLIST_ITEM/TextArea/Text \"Calibrate Eye Tracker\"", screens[1]);
    }

    [Fact]
    public void CalibrationIsUnsuccessfulWithNoGazeAbortsOnEscapeAndSucceedsWithGaze()
    {
        using var server = new TestServer();
        string calibrate = Row("CALIBRATE_EYE_TRACKER");
        // Four screens result. With no gaze, calibration ends unsuccessful. With gaze at the
        // centre, a dot shows after 1.5 s, and Escape aborts it. A third run left for 20 s ticks
        // the calibration row but not the test calibration row. ExitCalibration leaves each result
        // screen before the next run.
        string[] screens = Screens(server, Home("P-2001") + NewSession() + Prepared + "gaze off\n" + calibrate + "wait 1\nshow\n"
            + "call TobiiCalibrationManager.ExitCalibration\ngaze 0.5 0.5\n" + calibrate + "wait 1.5\nshow\nkey Escape\nwait 0.5\nshow\n"
            + "call TobiiCalibrationManager.ExitCalibration\n" + calibrate + "wait 20\nshow");
        Assert.Contains("m_resultText \"Calibration was unsuccessful!\"", screens[0]);
        Assert.Contains("Calibration/m_calibrationRoot/calibrationDot at ", screens[1]);
        Assert.Contains("m_resultText \"Calibration was aborted!\"", screens[2]);
        Assert.Contains(Rows + "CALIBRATE_EYE_TRACKER_CHECKLIST_ITEM" + Done, screens[3]);
        Assert.Contains(Rows + "TEST_CALIBRATION_CHECKLIST_ITEM" + NotDone, screens[3]);
    }

    [Fact]
    public void TestEyeTrackingDotsFollowTheGazeAndLeavingTicksTheRow()
    {
        using var server = new TestServer();
        // Gaze (0.75, 0.25) puts the dot at (480, 270) and (0.1, 0.9) at (-768, -432); both fit (x
        // − 0.5) × 1920 and (0.5 − y) × 1080. Leaving the view ticks the test calibration row and
        // offers the reading row.
        string[] screens = Screens(server, Home("P-2001") + NewSession() + Prepared + "call EyeTrackingUserHome.ForceCalibrationDone\n"
            + Row("TEST_CALIBRATION") + "gaze 0.75 0.25\nwait 0.2\nshow\ngaze 0.1 0.9\nwait 0.2\nshow\n"
            + "call EyeTrackingUserHome.ExitTestEyeTracker\nwait 0.2\nshow");
        Assert.Contains("UserHome/testEyeTracking/TestTobiiGaze/m_gazePoints[0] at (480.00, 270.00, 0.00)", screens[0]);
        Assert.DoesNotContain("fullMenuRoot", screens[0]);
        Assert.Contains("UserHome/testEyeTracking/TestTobiiGaze/m_gazePoints[0] at (-768.00, -432.00, 0.00)", screens[1]);
        Assert.Contains(Rows + "TEST_CALIBRATION_CHECKLIST_ITEM" + Done, screens[2]);
        Assert.Contains(Rows + "READING_TEST_CHECKLIST_ITEM/TextArea/Text \"Reading\"", screens[2]);
    }

    [Fact]
    public void PositionGuidePromptFollowsTheHeadAndSaysWhenNoEyeIsSeen()
    {
        using var server = new TestServer();
        // Only the head's third value changes. At 0.1 the prompt says too close and the helper box
        // takes the asserted colour; 0.5 gives the right distance and 0.9 too far. After 2.5 s
        // with no gaze, the prompt says no eyes are detected.
        string[] screens = Screens(server, Home("P-2001") + NewSession() + Prepared + "call EyeTrackingUserHome.ForceCalibrationDone\n"
            + Row("TEST_CALIBRATION") + "head 0.5 0.5 0.1\nwait 0.2\nshow\nhead 0.5 0.5 0.5\nwait 0.2\nshow\n"
            + "head 0.5 0.5 0.9\nwait 0.2\nshow\ngaze off\nwait 2.5\nshow");
        Assert.Contains("promptText \"You are too close", screens[0]);
        Assert.Contains("positionBoxHelper [colour RGBA(1.000, 0.500, 0.000, 1.000)]", screens[0]);
        Assert.Contains("promptText \"You are the right distance away", screens[1]);
        Assert.Contains("promptText \"You are too far away", screens[2]);
        Assert.Contains("promptText \"Both of your eyes can not be detected by the eye tracker\"", screens[3]);
    }

    [Fact]
    public void UnpluggedTrackerStopsCalibrationAndTestsUntilReconnected()
    {
        using var server = new TestServer();
        string popup = "Title \"EYE TRACKER NOT CONNECTED\"";
        string calibrate = Row("CALIBRATE_EYE_TRACKER") + "wait 0.2\nshow\n";
        string test = Row("READING_TEST") + "wait 0.2\nshow\n";
        // Each row is clicked with the tracker off, giving the popup and no calibration or test,
        // then again after Ok and reconnecting. The test calibration is forced only after the 11 s
        // wait that follows calibration. Of the four screens, the last opens the reading scene.
        string[] screens = Screens(server, Home("P-2001") + NewSession() + Prepared + "tracker off\nwait 0.2\n" + calibrate + Ok + "tracker on\nwait 0.2\n" + calibrate
            + "wait 11\ncall EyeTrackingUserHome.ForceTestCalibrationDone\ntracker off\nwait 0.2\n" + test + Ok + "tracker on\nwait 0.2\n" + test);
        Assert.Contains(popup, screens[0]);
        Assert.DoesNotContain("m_calibrationRoot", screens[0]);
        Assert.Contains("Calibration/m_calibrationRoot/calibrationDot", screens[1]);
        Assert.DoesNotContain(popup, screens[1]);
        Assert.Contains(popup, screens[2]);
        Assert.StartsWith("Assessment_Reading", screens[3]);
    }

    [Fact]
    public void ParticipantUnderSevenGetsTheDateOfBirthPopup()
    {
        using var server = new TestServer();
        // This participant's list is refused with the date-of-birth popup, and the assessments
        // popup never opens.
        string[] screens = Screens(server, Home("P-2013") + Assessments + "show");
        Assert.Contains("Title \"DATE OF BIRTH INVALID\"", screens[0]);
        Assert.DoesNotContain("viewAssessmentsManagerPopup", screens[0]);
    }

    [Fact]
    public async Task ContinuedSessionTicksItsDoneRowsAndLeadsToItsNextTest()
    {
        using var server = new TestServer();
        await SessionWith(server, "Assessment_Reading", "Assessment_Reading2", "Assessment_Horizontal", "Assessment_Vertical");
        // The session is continued through the listed entry's open button, and calibration and its
        // test are forced so the next test's row can be started.
        string[] screens = Screens(server, Home("P-2002") + Assessments + "click " + Entry + "/Status/OpenButton\nwait 1\n"
            + "call EyeTrackingUserHome.ForceCalibrationDone\ncall EyeTrackingUserHome.ForceTestCalibrationDone\nshow\n"
            + Row("CENTER_GAZE_TEST") + "wait 0.2\nshow");
        // The instructions, stored through UpdateAssessmentSessionInfo, and each uploaded test,
        // including the second reading passage, show as done. The centre gaze row stays not done,
        // and its click opens the centre test scene.
        foreach (string row in new[] { "INSTRUCTIONS", "READING_TEST", "HORIZONTAL_TEST", "VERTICAL_TEST" })
            Assert.Contains(Rows + row + "_CHECKLIST_ITEM" + Done, screens[0]);
        Assert.Contains(Rows + "CENTER_GAZE_TEST_CHECKLIST_ITEM" + NotDone, screens[0]);
        Assert.StartsWith("Assessment_Centre", screens[1]);
    }
}
