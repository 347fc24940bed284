using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static UserHomeSteps;

// The results of P-2001's sessions, recorded first through the player as a user runs the tests: the
// graphs, the gaze playbacks, the reading playback and the session's report link.
public class ResultsTests
{
    const string Sessions = "UserHome/fullMenuRoot/ViewAssessments/viewAssessmentsManagerPopup/assessmentsInfoContainer/AssessmentEntry/AssessmentData/";
    const string Files = "UserHome/fullMenuRoot/ViewAssessments/viewAssessmentsResultsPopup/assessmentFilesInfoContainer/AssessmentFilesInfoEntry/";
    const string Graph = "PerformanceDisplay/Overall Graph/";

    // A new session of the dropdown's type (1 standard, 6 sport: saccades, centre gaze, smooth pursuit), its
    // instructions and calibration marked done by the development build's force buttons.
    static string Session(int type) => NewSession(type) + Ready;

    // The practice, then the nine saccade targets; then back to the session.
    static readonly string Horizontal = Practice() + HorizontalSaccades() + "wait 10\n";
    static readonly string Vertical = Practice() + VerticalSaccades() + "wait 10\n";
    const string Centre = CentreGaze + "wait 13\n";
    const string SmoothPursuit = "gaze 0.5 0.5\nwait 70\n";
    // The development build's button that runs one test of the open session.
    static string Force(string mode, string test) => $"call EyeTrackingUserHome.ForceAssessment {mode}\n{test}";

    // The session closed, then its results: the assessments list and the session's results button.
    const string Results = "call EyeTrackingUserHome.CloseAssessmentSession\n" + Assessments + "click " + Sessions + "ResultsButton\nwait 0.5\n";

    static string Line(string screen, string path) => Regex.Match(screen, "^" + Regex.Escape(path) + ".*$", RegexOptions.Multiline).Value;

    [Fact]
    public void SaccadeDataShowsTheUploadedReportThenPagesZoomAndTogglesAndALowAccessLevelIsRefused()
    {
        using var server = new TestServer();
        string[] s = Screens(server, Home("P-2001") + Session(6) + Row("HORIZONTAL_TEST") + Horizontal + Results + "click " + Files + "DataButton\nwait 1\nshow\n"
            + "call PerformanceDisplay.UpdatePageInput false\nwait 0.2\nshow\ncall PerformanceDisplay.UpdatePageInput false\nwait 0.2\nshow\n"
            + "call PerformanceDisplay.UpdatePageInput false\nwait 0.2\nshow\ncall PerformanceDisplay.UpdatePageInput true\ncall PerformanceDisplay.UpdatePageInput true\nwait 0.2\n"
            + "call PerformanceDisplay.UpdateZoom true\nwait 0.1\ncall PerformanceDisplay.ToggleLeftGazeTrace\ncall PerformanceDisplay.ToggleCombinedGazeTrace\n"
            + "call PerformanceDisplay.ToggleReactionTimes\ncall PerformanceDisplay.ToggleShoots\nshow\ncall GraphViewer.QuitGraphViewer\nwait 1\nshow");
        string stats = "PerformanceDisplay/m_mainOverviewRoot/m_overviewStatData[0].";
        Assert.StartsWith("GraphViewer", s[0]);
        Assert.Contains(stats + "m_totalTrialsText \"8\"", s[0]);
        Assert.Contains(stats + "m_totalErrorsText \"3\"", s[0]);
        Assert.Contains(stats + "m_slowReactionText \"1\"", s[0]);
        Assert.Contains(stats + "m_overshootText \"1\"", s[0]);
        Assert.Contains(stats + "m_undershootText \"1\"", s[0]);
        Assert.Contains(stats + "m_preEmptText \"0\"", s[0]);
        Assert.DoesNotContain("Overall Graph", s[0]);
        // The overall graph: the traces, eight numbered saccades with their reaction arrows, one over- and one undershoot.
        Assert.Contains(Graph + "m_root/m_targetLine [line 20 points]", s[1]);
        Assert.Matches("m_root/m_trackerLine \\[line \\d{3,} points\\]", s[1]);
        Assert.Equal(8, Regex.Matches(s[1], "m_reactionRoot/reactionLine\\(Clone\\) \\[line 6 points\\]").Count);
        Assert.Single(Regex.Matches(s[1], "m_overshootRoot/overshootLine\\(Clone\\)"));
        Assert.Single(Regex.Matches(s[1], "m_undershootRoot/undershootLine\\(Clone\\)"));
        Assert.Contains("NumberedSaccade(Clone) \"8\"", s[1]);
        Assert.Contains(Graph + "m_timeText[0] \"0.00\"", s[1]);
        // The reaction times (the slow one in the slow colour) and the accuracy (the over- and undershoot in theirs).
        Assert.Equal(8, Regex.Matches(s[2], "m_reactionGraphData.m_scrollCanvas/Bar\\(Clone\\)").Count);
        Assert.Single(Regex.Matches(s[2], "Bar\\(Clone\\) \\[colour RGBA\\(0.000, 1.000, 0.000"));
        Assert.Equal(2, Regex.Matches(s[3], "m_accuracyGraphData.m_scrollCanvas/Bar\\(Clone\\) \\[colour").Count);
        Assert.DoesNotContain("nextPageButton", s[3]);
        // Back on the graph, zoomed in three times with the left trace instead of the combined one and no
        // reaction or shoot marks.
        Assert.DoesNotContain(Graph + "m_timeText[0] \"0.00\"", s[4]);
        Assert.Matches("m_root/m_trackerLineLeft \\[line \\d{3,} points\\]", s[4]);
        Assert.DoesNotContain("m_trackerLine [", s[4]);
        Assert.DoesNotContain("reactionLine(Clone)", s[4]);
        Assert.DoesNotContain("shootLine(Clone)", s[4]);
        Assert.Contains(Files + "AssessmentTest/Text \"Horizontal Saccades\"", s[5]);

        string viewer = Screens(server, Home("P-2001", "viewer@example.test", "Viewer#2026") + Assessments + "click " + Sessions
            + "ResultsButton\nwait 0.5\nclick " + Files + "DataButton\nwait 1\nshow")[^1];
        Assert.Contains("Title \"DATA ACCESS\"", viewer);
        Assert.StartsWith("EyeTrackingUserHome", viewer);

        // The report tool, given the saved data file, reports as the upload did.
        Assessment saved;
        lock (server.Store) saved = server.Store.Assessments.Values.First(a => a.RawName?.StartsWith("Graph-X") == true && a.ReportName != "");
        string file = Path.Combine(Path.GetTempPath(), saved.RawName);
        File.WriteAllText(file, saved.Files[saved.RawName]);
        string report = new PlayerRun().Run(server.Url, $"set ReportFileGenerator.textFile {file}\ncall ReportFileGenerator.Start\nshow", "--scene", "ReportFileGenerator");
        Assert.Contains("ReportFileGenerator/jsonField [input \"" + saved.Files[saved.ReportName] + "\"]", report);
    }

    [Fact]
    public void CentreAndSmoothPursuitDataOpenOnTheirGraphs()
    {
        using var server = new TestServer();
        string[] s = Screens(server, Home("P-2001") + Session(6) + Force("Assessment_Center", Centre) + Force("Assessment_Smooth_Pursuit", SmoothPursuit) + Results
            + "click " + Files + "DataButton #1\nwait 1\nshow\ncall PerformanceDisplay.UpdatePageInput true\nwait 0.2\nshow\ncall GraphViewer.QuitGraphViewer\nwait 1\n"
            + "click " + Files + "DataButton #2\nwait 1\nshow");
        Assert.Contains("PerformanceDisplay/m_title \"Center Gaze\"", s[0]);
        Assert.Contains(Graph + "m_movementText[0] \"Distance from Centre\"", s[0]);
        Assert.Matches("m_root/m_trackerLine \\[line \\d{3,} points\\]", s[0]);
        Assert.DoesNotContain("PageButton", s[0]);
        // Its overview: the standard deviation and coefficient of variation of the uploaded report.
        Assert.Contains("m_centreOverviewRoot/m_overviewCentreStatData[0].m_sdText \"0.050\"", s[1]);
        Assert.Contains("m_centreOverviewRoot/m_overviewCentreStatData[0].m_coefficientText \"0.333\"", s[1]);
        Assert.Contains("PerformanceDisplay/m_title \"Smooth Pursuit\"", s[2]);
        Assert.Contains(Graph + "m_movementText[0] \"Left\"", s[2]);
        Assert.Matches("m_root/m_targetLine \\[line \\d{4,} points\\]", s[2]);
        Assert.DoesNotContain("NumberedSaccade", s[2]);
    }

    [Fact]
    public void PlaybackRunsPausesChangesSpeedRestartsTogglesLinesAndShowsDistractions()
    {
        using var server = new TestServer();
        string playback = "click " + Files + "PlaybackButton #1\nwait 2.6\nshow\ncall GazeStimulusPlayback.TogglePause\nwait 0.1\nshow\nwait 1\nshow\n"
            + "call GazeStimulusPlayback.TogglePause\ncall GazeStimulusPlayback.ChangeSpeed false\nshow\ncall GazeStimulusPlayback.ChangeSpeed false\nshow\n"
            + "call GazeStimulusPlayback.ChangeSpeed false\nshow\ncall GazeStimulusPlayback.ChangeSpeed true\ncall GazeStimulusPlayback.ChangeSpeed true\n"
            + "call GazeStimulusPlayback.ChangeSpeed true\ncall GazeStimulusPlayback.Restart\nwait 0.1\nshow\n"
            + "click GazeStimulusPlayback/gazeToggles[0]\nclick GazeStimulusPlayback/gazeToggles[1]\nwait 3\nshow\ncall GazeStimulusPlayback.QuitPlayback\nwait 1\nshow\n"
            + "click " + Files + "PlaybackButton #2\nwait 6\nshow\n";
        string[] s = Screens(server, Home("P-2001") + Session(6) + Row("HORIZONTAL_TEST") + Horizontal
            + Force("Assessment_Smooth_Pursuit_Visual", SmoothPursuit) + Results + playback);
        string indicator = "GazeStimulusPlayback/m_playbackData.m_playbackIndicator", centre = "GazeStimulusPlayback/m_playbackTracker_Centre";
        // Just after the gaze's second jump: the target is at a side, the gaze line has its points and spotlights follow the gaze.
        Assert.Matches("uiCanvas/Target\\(Clone\\) at \\((-)?480.00, 0.00", s[0]);
        Assert.Matches(Regex.Escape(centre) + " \\[line ([3-9]|\\d\\d+) points\\]", s[0]);
        Assert.Contains("GazeStimulusPlayback/spotlightPoolObj/Spotlight [colour", s[0]);
        // Paused, nothing moves on.
        Assert.Equal(Line(s[1], indicator), Line(s[2], indicator));
        Assert.Equal(Line(s[1], centre), Line(s[2], centre));
        Assert.Contains("m_currentSpeedText \"50%\"", s[3]);
        Assert.Contains("m_currentSpeedText \"25%\"", s[4]);
        Assert.Contains("m_currentSpeedText \"15%\"", s[5]);
        // Restarted at full speed: the line starts again.
        Assert.Contains("m_currentSpeedText \"100%\"", s[6]);
        Assert.Contains(centre + " [line 1 points]", s[6]);
        // The toggles: the left eye's line instead of the combined one.
        Assert.Matches("GazeStimulusPlayback/m_playbackTracker_Left \\[line \\d+ points\\]", s[7]);
        Assert.DoesNotContain(centre, s[7]);
        Assert.Contains("GazeStimulusPlayback/gazeToggles[1] [x]", s[7]);
        Assert.StartsWith("EyeTrackingUserHome", s[8]);
        // The visual smooth pursuit: its first distraction shows at five seconds.
        Assert.Contains("VisualDistractions/VisualDistraction-Distraction1 [colour RGBA(1.000, 0.000, 0.000, 1.000)] at (-600.00, 300.00, 0.00)", s[9]);
        Assert.DoesNotContain("VisualDistraction-", s[0]);
    }

    [Fact]
    public void ReadingPlaybackShowsThePassageWithItsGazeLine()
    {
        using var server = new TestServer();
        string read = Row("READING_TEST") + FirstPassage() + "key Escape\nwait 1\n";
        string[] s = Screens(server, Home("P-2001") + Session(1) + read + Results + "click " + Files + "ViewButton\nwait 3\nshow\n"
            + "call ReadingGameplay.TogglePause\nwait 0.1\nshow\nwait 1\nshow\ncall ReadingGameplay.TogglePause\ncall ReadingGameplay.ChangeSpeed false\nshow\n"
            + "call ReadingGameplay.Restart\nwait 0.1\nshow\ncall ReadingGameplay.QuitPlayback\nwait 1\nshow");
        string line = "ReadingGameplay/m_playbackUIRoot/m_playbackTracker_Centre", indicator = "ReadingGameplay/m_playbackUIRoot/m_playbackData.m_playbackIndicator";
        Assert.Contains("ReadingGameplay/m_readingText \"Bridges carry roads", s[0]);
        Assert.Matches(Regex.Escape(line) + " \\[line \\d{2,} points\\]", s[0]);
        Assert.Matches("ReadingGameplay/m_playbackUIRoot/m_readingTime \"6\\.\\d\"", s[0]);
        Assert.Equal(Line(s[1], line), Line(s[2], line));
        Assert.Equal(Line(s[1], indicator), Line(s[2], indicator));
        Assert.Contains("m_currentSpeedText \"50%\"", s[3]);
        Assert.Matches(Regex.Escape(line) + " \\[line [0-2] points\\]", s[4]);
        Assert.Contains(Files + "AssessmentTest/Text \"Reading 1\"", s[5]);
    }

    [Fact]
    public void ReportOfACompleteSessionOpensItsLinkAndOfAnIncompleteOneSaysSo()
    {
        using var server = new TestServer();
        string output = Output(server, Home("P-2001") + Session(6) + Force("Assessment_Center", Centre) + "call EyeTrackingUserHome.CloseAssessmentSession\n"
            + Session(6) + Row("HORIZONTAL_TEST") + Horizontal + Row("VERTICAL_TEST") + Vertical + Row("CENTER_GAZE_TEST") + Centre
            + Row("SMOOTH_PURSUIT_TEST") + SmoothPursuit + Row("SMOOTH_PURSUIT_AUDITORY_VISUAL_TEST") + SmoothPursuit
            + "call EyeTrackingUserHome.CloseAssessmentSession\n" + Assessments
            + "click " + Sessions + "ReportButton #1\nclick " + Sessions + "ReportButton #2\nshow");
        string complete;
        lock (server.Store) complete = server.Store.Sessions.Single(session => server.Store.NextTest(session) == 0).Guid;
        Assert.Contains("OpenURL: " + server.Url + "Reports/" + complete + "\n", output);
        Assert.Single(Regex.Matches(output, "OpenURL: "));
        Assert.Contains("Title \"INCOMPLETE ASSESSMENT\"", output);
    }
}
