// Stand-in for the project's server: its data. Accounts come from accounts.json; sessions,
// posted assessment and pupil files and their state live in memory.
using System.Text.Json;
using System.Text.RegularExpressions;

public record Mentor(string Id, string Email, string Password, string Name, string DataAccessLevel, int[] AssessmentTypes);
public record Participant(string Id, string Name, string Dob, string Email, string Created, string Mentor, bool TestAccount);
public record Accounts(List<Mentor> Mentors, List<Participant> Participants);
public record AssessmentTypeInfo(string Identifier, string Name, string Description, string[] Tests);

public class Session
{
    public string Guid, UserID, LogType, DateTimeAdded;
    public int Type;
    public Dictionary<string, string> Info = new();
}

public class Assessment
{
    public string Guid, SessionGuid, UserID, MentorID, TestType, DateTimeAdded, RawName, ReportName;
    public int Debug;
    public Dictionary<string, string> Files = new();
}

public class Store
{
    // ModeSetupTool.ModeType in enum order: a mode's number is its index here.
    public static readonly string[] Modes = { "None", "Assessment_Horizontal", "Assessment_Vertical", "Assessment_Center",
        "Assessment_Reading", "Assessment_Reading_2", "Assessment_Reading_Playback", "Assessment_Smooth_Pursuit",
        "Assessment_Smooth_Pursuit_Auditory", "Assessment_Smooth_Pursuit_Visual", "Assessment_Smooth_Pursuit_Auditory_Visual",
        "Assessment_Gaze_Stimulus_Playback", "LoadAssessmentData" };
    // GameSystem.EyeTrackingDataAccessLevel in enum order.
    public static readonly string[] AccessLevels = { "PLAYBACKS", "PLAYBACKS_TABLES", "PLAYBACKS_TABLES_GRAPHS" };
    // The done* flag the user home reads for each test.
    public static readonly Dictionary<string, string> DoneFlags = new()
    {
        ["Assessment_Reading"] = "doneReading1", ["Assessment_Reading_2"] = "doneReading2",
        ["Assessment_Horizontal"] = "doneHorizontal", ["Assessment_Vertical"] = "doneVertical", ["Assessment_Center"] = "doneCenter",
        ["Assessment_Smooth_Pursuit"] = "doneSmoothPursuit", ["Assessment_Smooth_Pursuit_Auditory"] = "doneSmoothPursuitAuditory",
        ["Assessment_Smooth_Pursuit_Visual"] = "doneSmoothPursuitVisual", ["Assessment_Smooth_Pursuit_Auditory_Visual"] = "doneSmoothPursuitAuditoryVisual",
    };
    static readonly string[] Standard = { "Assessment_Reading", "Assessment_Reading_2", "Assessment_Horizontal", "Assessment_Vertical", "Assessment_Center" };
    // GameSystem.AssessmentType in enum order, each with the tests of its checklist.
    public static readonly AssessmentTypeInfo[] Types =
    {
        new("Initial_Standard_Assessment", "Initial Standard Assessment", "Reading, horizontal and vertical saccades and centre gaze: the first assessment of a participant.", Standard),
        new("Six_Month_Assessment", "Six Month Assessment", "The standard tests again, six months after the initial assessment.", Standard),
        new("Additional_Standard_Assessment", "Additional Standard Assessment", "The standard tests once more, at any time.", Standard),
        new("Smooth_Pursuit_Assessment", "Smooth Pursuit Assessment", "Smooth pursuit plain, with auditory, with visual and with both distractions.",
            new[] { "Assessment_Smooth_Pursuit", "Assessment_Smooth_Pursuit_Auditory", "Assessment_Smooth_Pursuit_Visual", "Assessment_Smooth_Pursuit_Auditory_Visual" }),
        new("Standard_Assessment_Smooth_Pursuit", "Standard Assessment with Smooth Pursuit", "The standard tests followed by plain smooth pursuit.", Standard.Append("Assessment_Smooth_Pursuit").ToArray()),
        new("Sport_Assessment_Smooth_Pursuit", "Sport Assessment with Smooth Pursuit", "Saccades, centre gaze and smooth pursuit plain and with distractions.",
            new[] { "Assessment_Horizontal", "Assessment_Vertical", "Assessment_Center", "Assessment_Smooth_Pursuit", "Assessment_Smooth_Pursuit_Auditory_Visual" }),
    };

    public readonly Accounts Accounts;
    public readonly List<Session> Sessions = new();
    public readonly Dictionary<string, Assessment> Assessments = new();
    public readonly List<Dictionary<string, string>> Logins = new();

    public Store(string accountsFile)
    {
        Accounts = JsonSerializer.Deserialize<Accounts>(File.ReadAllText(accountsFile), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public Mentor Mentor(string id) => Accounts.Mentors.FirstOrDefault(m => m.Id == id);
    public Participant Participant(string id) => Accounts.Participants.FirstOrDefault(p => string.Equals(p.Id, id, StringComparison.OrdinalIgnoreCase));
    public Session Session(string guid) => Sessions.FirstOrDefault(s => s.Guid == guid);

    public Assessment Assessment(string guid)
    {
        if (!Assessments.TryGetValue(guid, out var a)) Assessments[guid] = a = new Assessment { Guid = guid };
        return a;
    }

    // The session's recorded tests: its eye-tracking uploads (pupil files alone are no test), oldest first.
    public List<Assessment> Tests(Session s) =>
        Assessments.Values.Where(a => a.SessionGuid == s.Guid && a.RawName != null).OrderBy(a => a.DateTimeAdded).ToList();

    public Dictionary<string, bool> Statuses(Session s)
    {
        var done = Tests(s).Select(a => a.TestType).ToHashSet();
        return DoneFlags.ToDictionary(f => f.Value, f => done.Contains(f.Key));
    }

    // The first test of the session's type not yet recorded, as a ModeType number; None when all are.
    public int NextTest(Session s)
    {
        var done = Tests(s).Select(a => a.TestType).ToHashSet();
        var next = Types[s.Type].Tests.FirstOrDefault(t => !done.Contains(t));
        return next == null ? 0 : Array.IndexOf(Modes, next);
    }

    // Both reading passages are posted as Assessment_Reading; the raw data's round index tells the second.
    public static string TestType(string posted, string rawData)
    {
        var round = Regex.Match(rawData, "\"m_currentReadingRoundIndex\"\\s*:\\s*(-?\\d+)");
        return posted == "Assessment_Reading" && round.Success && int.Parse(round.Groups[1].Value) >= 1 ? "Assessment_Reading_2" : posted;
    }

    // Dotted versions compared part by part as numbers: 1.07.020 < 1.8 < 9.0.
    public static int CompareVersions(string a, string b)
    {
        var x = a.Split('.').Select(p => int.TryParse(p, out var n) ? n : 0).ToArray();
        var y = b.Split('.').Select(p => int.TryParse(p, out var n) ? n : 0).ToArray();
        for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
        {
            int c = (i < x.Length ? x[i] : 0).CompareTo(i < y.Length ? y[i] : 0);
            if (c != 0) return c;
        }
        return 0;
    }
}
