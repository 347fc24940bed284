using System.Linq;
using System.Text.Json;
using Xunit;

// The assessments, after a login and finding participant P-2001 by ID (the user home), opened as their
// scenes as the user home's test row opens them. Target k of a saccade test shows 457 + 61k frames after
// its scene opens; a gaze step comes 12 frames after its target (a 0.23 s reaction as recorded).
public class AssessmentTests
{
    const string Login = "wait 2\nset EyeTrackingLogin.emailField mentor@example.test\nset EyeTrackingLogin.passwordField Mentor#2026\n" +
        "call EyeTrackingLogin.Login\nwait 2\ncall EyeTrackingSearchHub.FindUserWithUserID\nwait 0.5\nset UserIDPopup.userIdField P-2001\n" +
        "call UserIDPopup.ContinueProcess\nwait 2\n";

    // Practice: stare at the centre, left, right and centre targets; its finish text, then the test.
    const string PracticeInTime = "scene PracticeAssessment\nwait 14.2\ngaze 0.25 0.5\nwait 0.7\ngaze 0.75 0.5\nwait 0.7\ngaze 0.5 0.5\nwait 0.7\nshow\nwait 5.3333\n";

    // Nine targets: centre, then the two sides in turn; the second reaction slow, the third landing past
    // its target and the fourth short of it (each then corrected), the rest on time.
    static string Saccades(string a, string b, string past, string shortOf) =>
        $"wait 7.8\nshow\nwait 1.0333\ngaze {a}\nwait 1.2167\ngaze {b}\nwait 0.8167\ngaze {past}\nwait 0.4\ngaze {a}\nwait 0.6167\ngaze {shortOf}\nwait 0.4\ngaze {b}\n" +
        $"wait 0.6167\ngaze {a}\nwait 1.0167\ngaze {b}\nwait 1.0167\ngaze {a}\nwait 1.0167\ngaze {b}\nwait 4\nshow\n";

    static string Run(TestServer server, string commands) => new PlayerRun().Run(server.Url, Login + commands, "--scene", "EyeTrackingLogin");

    static Assessment Uploaded(TestServer server, string prefix)
    {
        lock (server.Store) return server.Store.Assessments.Values.Single(a => a.RawName != null && a.RawName.StartsWith("Graph-" + prefix + "-"));
    }

    static JsonElement File(Assessment a, string name) => JsonDocument.Parse(a.Files[name]).RootElement;

    static void AssertSaccadeReport(Assessment a)
    {
        JsonElement stats = File(a, a.ReportName).GetProperty("m_combinedStats");
        Assert.Equal(9, stats.GetProperty("m_totalNumberOfTargets").GetInt32());
        Assert.Equal(1, stats.GetProperty("m_numSlowReactions").GetInt32());
        Assert.Equal(1, stats.GetProperty("m_numOvershoots").GetInt32());
        Assert.Equal(1, stats.GetProperty("m_numUndershoots").GetInt32());
        Assert.Equal(5, stats.GetProperty("m_score").GetInt32());
        Assert.Equal("M-1001", a.MentorID);
        Assert.Contains("RawDataPupilSize-" + a.Guid + ".json", a.Files.Keys);
        Assert.Equal(3.5, File(a, "ReportPupilSize-" + a.Guid + ".json").GetProperty("m_leftStats").GetProperty("m_meanPupilSize").GetDouble(), 3);
    }

    [Fact]
    public void PracticeInTimeLeadsToTheVerticalTest()
    {
        using var server = new TestServer();
        // What the user home's test row sets before it opens the practice.
        string screen = Run(server, "call GameSystem.set_SceneFollowingPractice Assessment_Vertical\n" + PracticeInTime + "show\n" +
            Saccades("0.5 0.75", "0.5 0.25", "0.5 0.85", "0.5 0.4"));
        Assert.Contains("PracticeMode/m_practiceFinishTextRoot", screen);
        Assert.Contains("-- Assessment_Vertical\n", screen);
        Assessment vertical = Uploaded(server, "Y");
        Assert.Equal("Assessment_Vertical", vertical.TestType);
        AssertSaccadeReport(vertical);
    }

    [Fact]
    public void PracticeTooSlowGoesBackToTheUserHome()
    {
        using var server = new TestServer();
        string screen = Run(server, "call GameSystem.set_SceneFollowingPractice Assessment_Horizontal\nscene PracticeAssessment\ngaze 0.5 0.05\nwait 28\nshow\nwait 6\nshow\n");
        Assert.Contains("PracticeMode/m_practiceTooSlowTextRoot", screen);
        Assert.Contains("-- EyeTrackingUserHome\n", screen);
        Assert.DoesNotContain("-- Assessment_Horizontal", screen);
    }

    [Fact]
    public void HorizontalSaccadesAreAnalysedAndUploaded()
    {
        using var server = new TestServer();
        string screen = Run(server, "scene Assessment_Horizontal\n" + Saccades("0.25 0.5", "0.75 0.5", "0.15 0.5", "0.6 0.5"));
        Assert.Contains("Gameplay Canvas/Target(Clone)", screen);
        Assessment horizontal = Uploaded(server, "X");
        Assert.Equal("Report-X-" + horizontal.Guid + ".json", horizontal.ReportName);
        AssertSaccadeReport(horizontal);
    }

    [Fact]
    public void CentreGazeReportsTheDistanceFromTheCentre()
    {
        using var server = new TestServer();
        Run(server, "scene Assessment_Centre\nwait 7.6\ngaze 0.55 0.5\nwait 5\ngaze 0.5 0.6\nwait 9\n");
        Assessment centre = Uploaded(server, "Center");
        JsonElement stats = File(centre, centre.ReportName).GetProperty("m_combinedStats");
        Assert.Equal(0.15, stats.GetProperty("m_meanDistanceFromCentre").GetDouble(), 2);
        Assert.Equal(0.05, stats.GetProperty("m_standardDeviation").GetDouble(), 2);
    }

    [Theory]
    [InlineData("Assessment_Smooth_Pursuit", "SmoothPursuit")]
    [InlineData("Assessment_Smooth_Pursuit_Auditory", "SmoothPursuitAuditory")]
    [InlineData("Assessment_Smooth_Pursuit_Visual", "SmoothPursuitVisual")]
    [InlineData("Assessment_Smooth_Pursuit_Auditory_Visual", "SmoothPursuitAuditoryVisual")]
    public void SmoothPursuitRecordsAndUploadsItsReport(string scene, string prefix)
    {
        using var server = new TestServer();
        string screen = Run(server, $"scene {scene}\nwait 25\nshow\nwait 33\nshow\nwait 10\n");
        bool visual = scene.EndsWith("Visual"), auditory = scene.Contains("Auditory");
        string[] shows = screen.Split("-- " + scene + "\n");
        Assert.Equal(visual, shows[1].Contains("VisualDistractions/VisualDistraction-Distraction1"));
        Assert.DoesNotContain("VisualDistraction-", shows[2]);
        Assessment test = Uploaded(server, prefix);
        JsonElement raw = File(test, test.RawName);
        Assert.Equal(visual ? "v1.02" : "", raw.GetProperty("m_visualDistractionsVersion").GetString());
        Assert.Equal(auditory, raw.GetProperty("m_smoothPursuitAudioDistractionClip").GetString() != "");
        // The gaze stays at the centre while the target sweeps from side to side.
        double mean = File(test, test.ReportName).GetProperty("m_combinedStats").GetProperty("m_meanDistanceFromStimuli").GetDouble();
        Assert.InRange(mean, 0.25, 0.3);
    }

    [Fact]
    public void ReadingShowsThePassageForTheAgeAndRecordsTheReadingTime()
    {
        using var server = new TestServer();
        // What the user home sets from the participant's date of birth.
        string screen = Run(server, "call GameSystem.set_UserAge 11\nscene Assessment_Reading\nwait 1.5\nkey Space\nwait 0.5\nshow\n" +
            "gaze 0.25 0.25\nwait 1.7\nshow\ngaze 0.3 0.4\nwait 3\ngaze 0.6 0.6\nwait 2\ngaze 0.75 0.75\nwait 1\nkey Space\nwait 1\n" +
            "gaze 0.25 0.25\nwait 1.7\nshow\ngaze 0.75 0.75\nwait 3\nkey Space\nwait 4\nshow\n");
        Assert.Contains("StartButton/Progress", screen);
        Assert.Contains("ReadingGameplay/m_readingText \"Every summer the lake", screen);
        Assert.Contains("ReadingGameplay/m_readingText \"The old lighthouse", screen);
        Assert.Contains("-- EyeTrackingUserHome\n", screen);
        JsonElement[] reports;
        lock (server.Store)
            reports = server.Store.Assessments.Values.Where(a => a.ReportName != null).Select(a => File(a, a.ReportName))
                .OrderBy(r => r.GetProperty("m_currentReadingRoundIndex").GetInt32()).ToArray();
        Assert.Equal(new[] { 0, 1 }, reports.Select(r => r.GetProperty("m_currentReadingRoundIndex").GetInt32()));
        Assert.StartsWith("Every summer the lake", reports[0].GetProperty("m_readingPassage").GetString());
        Assert.InRange(reports[0].GetProperty("m_readingTime").GetDouble(), 6.0, 6.3);
        Assert.StartsWith("The old lighthouse", reports[1].GetProperty("m_readingPassage").GetString());
        Assert.InRange(reports[1].GetProperty("m_readingTime").GetDouble(), 3.0, 3.3);
    }

    [Fact]
    public void EscapeQuitsATestBackToTheUserHome()
    {
        using var server = new TestServer();
        string screen = Run(server, "scene Assessment_Centre\nwait 9\nkey Escape\nwait 1\nshow\n");
        Assert.Contains("-- EyeTrackingUserHome\n", screen);
        lock (server.Store) Assert.Empty(server.Store.Assessments);
    }

    [Fact]
    public void UnpluggedTrackerDuringATestSaysNotConnected()
    {
        using var server = new TestServer();
        string screen = Run(server, "scene Assessment_Horizontal\nwait 9\ntracker off\nwait 1\nshow\n" +
            "click GeneralPopup(Clone)/AlphaBackground/Background/OkButton\nwait 1\nshow\n");
        Assert.Contains("Title \"EYE TRACKER NOT CONNECTED\"", screen);
        Assert.Contains("-- EyeTrackingUserHome\n", screen);
        lock (server.Store) Assert.Empty(server.Store.Assessments);
    }
}
