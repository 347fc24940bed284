/*
 * Each fact starts its own TestServer, disposed when the test ends, and drives the program with a
 * text script of commands such as gaze, wait, key and show, which Run appends to the shared
 * login-and-session prefix. The screens the script captures are checked by index. Afterwards the
 * server's Store is checked for what was uploaded. Uploads, File and Report turn stored uploads
 * into JSON so that facts can assert on reports and raw data. A fact that expects nothing to be
 * stored checks that the Store holds no assessment entry at all.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Xunit;
using static UserHomeSteps;

// The assessments the user's way: login, participant P-2001 (over 12: the oldest age band) found by ID, a new session of an
// assessment type with its setup steps forced (development build), then the checklist's test row, which
// starts the session's next test.
public class AssessmentTests
{
    // Assessment types, by their place in the new session's type dropdown.
    const int Standard = 1, SmoothPursuit = 4, Sport = 6;
    // The practice in time, its finish text shown.
    static readonly string PracticeInTime = Practice(show: true);

    /// <summary>
    /// Builds one script from the shared steps for participant P-2001 and a session of the given
    /// type, followed by the test's own commands, and hands it to Screens together with the server.
    /// </summary>
    static string[] Run(TestServer server, int type, string commands) => Screens(server, Home("P-2001") + NewSession(type) + Ready + commands);

    // The uploads of the session the user home opened, oldest first: their stored test types, then each by its type.
    static Dictionary<string, Assessment> Uploads(TestServer server, params string[] testTypes)
    {
        // The read runs under a lock on the Store object itself, so it does not interleave with
        // other code that locks the same object while adding uploads.
        lock (server.Store)
        {
            // Single fails the test unless exactly one session exists. Store.Tests keeps only
            // uploads that have a raw data name, so pupil-only entries are left out, and it orders
            // them by the time they were added.
            List<Assessment> uploads = server.Store.Tests(server.Store.Sessions.Single());
            // Compares the whole ordered sequence, so a missing, extra or reordered upload fails
            // here.
            Assert.Equal(testTypes, uploads.Select(a => a.TestType));
            Assert.All(uploads, a => Assert.Equal("P-2001", a.UserID));
            // Keyed by test type: two uploads of one type would make ToDictionary throw.
            return uploads.ToDictionary(a => a.TestType);
        }
    }

    /// <summary>
    /// Parses the stored content of the named file. A name the upload lacks throws
    /// KeyNotFoundException from the Files dictionary.
    /// </summary>
    static JsonElement File(Assessment a, string name) => JsonDocument.Parse(a.Files[name]).RootElement;

    static JsonElement Report(Assessment a) => File(a, a.ReportName);

    static void AssertSaccadeReport(Assessment a, string prefix)
    {
        // The callers pass X for the horizontal test and Y for the vertical one, and the name must
        // also carry the upload's own guid.
        Assert.Equal("Report-" + prefix + "-" + a.Guid + ".json", a.ReportName);
        JsonElement stats = Report(a).GetProperty("m_combinedStats");
        Assert.Equal(9, stats.GetProperty("m_totalNumberOfTargets").GetInt32());
        Assert.Equal(1, stats.GetProperty("m_numSlowReactions").GetInt32());
        Assert.Equal(1, stats.GetProperty("m_numOvershoots").GetInt32());
        Assert.Equal(1, stats.GetProperty("m_numUndershoots").GetInt32());
        Assert.Equal(5, stats.GetProperty("m_score").GetInt32());
        Assert.Equal("M-1001", a.MentorID);
        Assert.Contains("RawDataPupilSize-" + a.Guid + ".json", a.Files.Keys);
        // 3.5 mm is the pupil diameter the simulated tracker starts with. The mean is compared to
        // three decimal places.
        Assert.Equal(3.5, File(a, "ReportPupilSize-" + a.Guid + ".json").GetProperty("m_leftStats").GetProperty("m_meanPupilSize").GetDouble(), 3);
    }

    [Fact]
    public void PracticeInTimeLeadsToTheHorizontalTest()
    {
        using var server = new TestServer();
        // Sport lists the horizontal test first among its tests, so the row starts that test,
        // preceded by its practice.
        string[] screens = Run(server, Sport, Row("HORIZONTAL_TEST") + PracticeInTime + "show\n");
        Assert.StartsWith("PracticeAssessment", screens[0]);
        Assert.Contains("PracticeMode/m_practiceFinishTextRoot", screens[0]);
        Assert.StartsWith("Assessment_Horizontal\n", screens[1]);
    }

    [Fact]
    public void PracticeTooSlowGoesBackToTheUserHome()
    {
        using var server = new TestServer();
        // The gaze is held near the top centre for 28 s, so the practice is not finished in time
        // and the too-slow text shows. 6 s later the user home is back, with the row still not
        // done.
        string[] screens = Run(server, Sport, Row("HORIZONTAL_TEST") + "gaze 0.5 0.05\nwait 28\nshow\nwait 6\nshow\n");
        Assert.Contains("PracticeMode/m_practiceTooSlowTextRoot", screens[0]);
        Assert.StartsWith("EyeTrackingUserHome", screens[1]);
        Assert.Contains(Rows + "HORIZONTAL_TEST_CHECKLIST_ITEM" + NotDone, screens[1]);
        // Store.Assessment adds an entry on the first lookup of any guid, so an empty dictionary
        // means not even a pupil file was posted.
        lock (server.Store) Assert.Empty(server.Store.Assessments);
    }

    [Fact]
    public void HorizontalThenVerticalSaccadesAreAnalysedAndUploaded()
    {
        using var server = new TestServer();
        // Counting the shows that the practice and saccade helpers add, screens run 0 practice, 1
        // horizontal test, 2 user home, then 3 to 5 the same for the vertical test. That is why
        // the asserts use indexes 1, 2, 4 and 5.
        string[] screens = Run(server, Sport, Row("HORIZONTAL_TEST") + PracticeInTime + HorizontalSaccades(show: true) + "wait 7.5\nshow\n"
            + Row("VERTICAL_TEST") + PracticeInTime + VerticalSaccades(show: true) + "wait 7.5\nshow\n");
        Assert.StartsWith("Assessment_Horizontal", screens[1]);
        Assert.Contains("Gameplay Canvas/Target(Clone)", screens[1]);
        Assert.Contains(Rows + "HORIZONTAL_TEST_CHECKLIST_ITEM" + Done, screens[2]);
        Assert.StartsWith("Assessment_Vertical", screens[4]);
        Assert.Contains(Rows + "VERTICAL_TEST_CHECKLIST_ITEM" + Done, screens[5]);
        var uploads = Uploads(server, "Assessment_Horizontal", "Assessment_Vertical");
        AssertSaccadeReport(uploads["Assessment_Horizontal"], "X");
        AssertSaccadeReport(uploads["Assessment_Vertical"], "Y");
    }

    [Fact]
    public void CentreGazeReportsTheDistanceFromTheCentre()
    {
        using var server = new TestServer();
        // The sport session's saccade tests come first.
        string saccades = PracticeInTime + "wait 24\n";
        string[] screens = Run(server, Sport, Row("HORIZONTAL_TEST") + saccades + Row("VERTICAL_TEST") + saccades
            + Row("CENTER_GAZE_TEST") + CentreGaze + "wait 12\nshow\n");
        Assert.Contains(Rows + "CENTER_GAZE_TEST_CHECKLIST_ITEM" + Done, screens[^1]);
        JsonElement stats = Report(Uploads(server, "Assessment_Horizontal", "Assessment_Vertical", "Assessment_Center")["Assessment_Center"]).GetProperty("m_combinedStats");
        // Precision 2 rounds both values to two decimals before comparing them.
        Assert.Equal(0.15, stats.GetProperty("m_meanDistanceFromCentre").GetDouble(), 2);
        Assert.Equal(0.05, stats.GetProperty("m_standardDeviation").GetDouble(), 2);
    }

    [Fact]
    public void SmoothPursuitPlainAuditoryVisualAndBothRecordAndUploadTheirReports()
    {
        using var server = new TestServer();
        string[] tests = { "Assessment_Smooth_Pursuit", "Assessment_Smooth_Pursuit_Auditory", "Assessment_Smooth_Pursuit_Visual", "Assessment_Smooth_Pursuit_Auditory_Visual" };
        string[] rows = { "SMOOTH_PURSUIT_TEST", "SMOOTH_PURSUIT_AUDITORY_TEST", "SMOOTH_PURSUIT_VISUAL_TEST", "SMOOTH_PURSUIT_AUDITORY_VISUAL_TEST" };
        // Each test gets 25 s to a first show, 33 s more to a second show and 12 s after that. The
        // final show is the user home, screens[8], which the loop reads as screens[^1].
        string[] screens = Run(server, SmoothPursuit, string.Concat(rows.Select(r => Row(r) + "wait 25\nshow\nwait 33\nshow\nwait 12\n")) + "show\n");
        var uploads = Uploads(server, tests);
        for (int i = 0; i < tests.Length; i++)
        {
            // EndsWith also matches Auditory_Visual, so that test counts as both visual and
            // auditory. The plain test counts as neither.
            bool visual = tests[i].EndsWith("Visual"), auditory = tests[i].Contains("Auditory");
            Assert.StartsWith(tests[i] + "\n", screens[2 * i]);
            // The distraction object appears only at the first show of the visual tests, and no
            // distraction is left by the second show of any test.
            Assert.Equal(visual, screens[2 * i].Contains("VisualDistractions/VisualDistraction-Distraction1"));
            Assert.DoesNotContain("VisualDistraction-", screens[2 * i + 1]);
            JsonElement raw = File(uploads[tests[i]], uploads[tests[i]].RawName);
            Assert.Equal(visual ? "v1.02" : "", raw.GetProperty("m_visualDistractionsVersion").GetString());
            Assert.Equal(auditory, raw.GetProperty("m_smoothPursuitAudioDistractionClip").GetString() != "");
            // The gaze stays at the centre while the target sweeps from side to side.
            double mean = Report(uploads[tests[i]]).GetProperty("m_combinedStats").GetProperty("m_meanDistanceFromStimuli").GetDouble();
            Assert.InRange(mean, 0.25, 0.3);
            Assert.Contains(Rows + rows[i] + "_CHECKLIST_ITEM" + Done, screens[^1]);
        }
    }

    [Fact]
    public void ReadingShowsThePassageForTheAgeAndRecordsTheReadingTime()
    {
        using var server = new TestServer();
        string[] screens = Run(server, Standard, Row("READING_TEST") + FirstPassage(show: true) +
            "gaze 0.25 0.25\nwait 1.7\nshow\ngaze 0.75 0.75\nwait 3\nkey Space\nwait 4\nshow\n");
        Assert.Contains("StartButton/Progress", screens[0]);
        Assert.Contains("ReadingGameplay/m_readingText \"Bridges carry roads", screens[1]);
        Assert.Contains("ReadingGameplay/m_readingText \"Long before maps", screens[2]);
        Assert.StartsWith("EyeTrackingUserHome", screens[3]);
        Assert.Contains(Rows + "READING_TEST_CHECKLIST_ITEM" + Done, screens[3]);
        // Both passages are posted as Assessment_Reading. Store.TestType renames the second to
        // Assessment_Reading_2 from its raw round index, so the two uploads get distinct keys.
        var uploads = Uploads(server, "Assessment_Reading", "Assessment_Reading_2");
        JsonElement first = Report(uploads["Assessment_Reading"]), second = Report(uploads["Assessment_Reading_2"]);
        Assert.StartsWith("Bridges carry roads", first.GetProperty("m_readingPassage").GetString());
        Assert.InRange(first.GetProperty("m_readingTime").GetDouble(), 6.0, 6.3);
        Assert.StartsWith("Long before maps", second.GetProperty("m_readingPassage").GetString());
        Assert.InRange(second.GetProperty("m_readingTime").GetDouble(), 3.0, 3.3);
    }

    [Fact]
    public void EscapeQuitsATestBackToTheUserHome()
    {
        using var server = new TestServer();
        // Escape, pressed 9 s into the plain smooth pursuit test, ends it early. The row stays not
        // done and nothing reaches the Store.
        string[] screens = Run(server, SmoothPursuit, Row("SMOOTH_PURSUIT_TEST") + "wait 9\nkey Escape\nwait 1\nshow\n");
        Assert.StartsWith("EyeTrackingUserHome", screens[0]);
        Assert.Contains(Rows + "SMOOTH_PURSUIT_TEST_CHECKLIST_ITEM" + NotDone, screens[0]);
        lock (server.Store) Assert.Empty(server.Store.Assessments);
    }

    [Fact]
    public void UnpluggedTrackerDuringATestSaysNotConnected()
    {
        using var server = new TestServer();
        // The tracker is unplugged 4 s into the horizontal test, and screens[1] shows the
        // not-connected dialog over the test. After Ok, screens[2] is the user home, and no upload
        // is made.
        string[] screens = Run(server, Sport, Row("HORIZONTAL_TEST") + PracticeInTime + "wait 4\ntracker off\nwait 1\nshow\n" + Ok + "wait 1\nshow\n");
        Assert.StartsWith("Assessment_Horizontal", screens[1]);
        Assert.Contains("Title \"EYE TRACKER NOT CONNECTED\"", screens[1]);
        Assert.StartsWith("EyeTrackingUserHome", screens[2]);
        lock (server.Store) Assert.Empty(server.Store.Assessments);
    }
}
