// Stand-in for the project's server: the endpoints GameSystem posts to under
// cortex/<cortexVersion>/, answered in the shapes GameSystem parses. Settings come from
// appsettings.json and the command line (e.g. --MinimumVersion 9.0).
using System.Text.Json;
using Microsoft.AspNetCore.Http.Features;

public static class Program
{
    public static void Main(string[] args) => ServerApp.Build(args).Run();
}

public static class ServerApp
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args, ApplicationName = typeof(ServerApp).Assembly.GetName().Name,
            ContentRootPath = Path.GetDirectoryName(typeof(ServerApp).Assembly.Location),
        });
        builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);
        builder.Services.Configure<FormOptions>(o => { o.ValueLengthLimit = int.MaxValue; o.MultipartBodyLengthLimit = long.MaxValue; });
        var store = new Store(Path.Combine(builder.Environment.ContentRootPath, builder.Configuration["AccountsFile"]));
        builder.Services.AddSingleton(store);
        var app = builder.Build();
        var config = app.Configuration;
        var api = app.MapGroup("/cortex/{cortexVersion}");

        // Each handler gets the posted form's fields ("" when absent) and the request, under one lock over the store.
        void Post(string path, Func<Func<string, string>, HttpRequest, object> handler) =>
            api.MapPost(path, async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                lock (store)
                    return handler(key => form[key].ToString(), request) switch
                    {
                        IResult result => result,
                        string text => Results.Text(text),
                        var reply => Results.Text(JsonSerializer.Serialize(reply), "application/json"),
                    };
            });
        string BaseURL(HttpRequest r) => $"{r.Scheme}://{r.Host}/";
        string FileURL(HttpRequest r, Assessment a, string name) => string.IsNullOrEmpty(name) ? "" : $"{BaseURL(r)}AssessmentFiles/{a.Guid}/{Uri.EscapeDataString(name)}";
        object Entry(Participant p) => new { userID = p.Id, userName = p.Name, userDOB = p.Dob, userCreatedDateTime = p.Created, userEmail = p.Email };
        object SessionReply(Session s)
        {
            var p = store.Participant(s.UserID);
            return new
            {
                userID = s.UserID, taskID = "", userName = p?.Name, userDOB = p?.Dob, sessionGUID = s.Guid, sessionInfo = s.Info,
                dateTimeAdded = s.DateTimeAdded, logType = s.LogType, userEmail = p?.Email, assessmentType = s.Type,
                assessmentTypeName = Store.Types[s.Type].Name, complete = store.NextTest(s) == 0 ? 1 : 0, hasResultsData = store.Tests(s).Count > 0 ? 1 : 0,
            };
        }
        string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        Post("/EyeTracking/HasPlatformGotAccess.php", (f, r) =>
            config["GrantedPlatforms"].Split(',', StringSplitOptions.TrimEntries).Contains(f("platform"))
                ? new Dictionary<string, string> { ["hasAccess"] = "1" }
                : new Dictionary<string, string> { ["hasAccess"] = "0", ["error_title"] = "PLATFORM NOT SUPPORTED",
                    ["error_message"] = $"This app is not available on {f("platform")}." });

        Post("/Links/GetAppLinks.php", (f, r) => new
        {
            appLinks = config.GetSection("AppLinks:" + f("app")).GetChildren().Select(c => new { linkID = c.Key, link = c.Value }),
            serverURLReplaceKeyword = "[SERVER_URL]", portalURLReplaceKeyword = "[PORTAL_URL]", adminSystemURLReplaceKeyword = "[ADMIN_SYSTEM_URL]",
        });

        Post("/EyeTracking/CheckVersionForUpdate.php", (f, r) =>
            Store.CompareVersions(f("appVersion"), config["MinimumVersion"]) < 0 ? "0"
            : Store.CompareVersions(f("appVersion"), config["CurrentVersion"]) >= 0 ? "1" : "2");

        Post("/EyeTracking/checkLoginZing.php", (f, r) =>
        {
            Dictionary<string, string> token;
            try { token = JsonSerializer.Deserialize<Dictionary<string, string>>(Crypto_MELNETRA.DECRYPT(f("loginToken"))); }
            catch (Exception) { return Results.BadRequest("unreadable loginToken"); }
            var mentor = store.Accounts.Mentors.FirstOrDefault(m => string.Equals(m.Email, token.GetValueOrDefault("user"), StringComparison.OrdinalIgnoreCase));
            object reply = mentor == null ? new { status = "error", error_code = 1, error_message = "No account was found for this e-mail address." }
                : mentor.Password != token.GetValueOrDefault("password") ? new { status = "error", error_code = 2, error_message = "The password is incorrect." }
                : new { status = "success", error_code = 0, error_message = "", mentor_id = mentor.Id, mentor_email = mentor.Email, mentor_name = mentor.Name };
            return Crypto_MELNETRA.ENCRYPT(JsonSerializer.Serialize(reply));
        });

        Post("/EyeTracking/UpdateLoginAnalytics.php", (f, r) =>
        {
            store.Logins.Add(new[] { "tester_guid", "loginTime", "build_version", "cortex_version", "device_platform", "device_model" }.ToDictionary(k => k, f));
            Console.WriteLine($"login recorded: {f("tester_guid")} at {f("loginTime")} on {f("device_platform")}");
            return new { status = "success" };
        });

        Post("/EyeTracking/SearchEyeTrackingAccounts.php", (f, r) =>
        {
            var mentor = store.Mentor(f("mentorID"));
            if (mentor == null) return new { status = "error", error_code = 1, error_message = "No mentor account was found for this ID." };
            string keyword = f("searchKeyword");
            int page = int.TryParse(f("page"), out var n) && n > 0 ? n : 1, perPage = config.GetValue<int>("SearchEntriesPerPage");
            var found = store.Accounts.Participants.Where(p => p.Mentor == mentor.Id && (!p.TestAccount || f("testAccounts") == "1")
                && new[] { p.Id, p.Name, p.Email }.Any(s => s.Contains(keyword, StringComparison.OrdinalIgnoreCase))).ToList();
            return new
            {
                status = "success", error_code = 0, error_message = "", search_result = found.Skip((page - 1) * perPage).Take(perPage).Select(Entry),
                no_of_search_results = found.Count, entries_per_page = perPage,
            };
        });

        Post("/EyeTracking/VerifyUserID.php", (f, r) =>
            store.Participant(f("userID")) is { } p
                ? new { userID = p.Id, userName = p.Name, userDOB = p.Dob, userCreatedDateTime = p.Created, userEmail = p.Email, verified = 1 }
                : new { userID = f("userID"), userName = (string)null, userDOB = (string)null, userCreatedDateTime = (string)null, userEmail = (string)null, verified = 0 });

        Post("/EyeTracking/GetUserAssessmentSessions.php", (f, r) =>
            store.Sessions.Where(s => s.UserID == f("userID")).OrderByDescending(s => s.DateTimeAdded).Select(SessionReply).ToList());

        Post("/EyeTracking/GetAssessmentSessionInfo.php", (f, r) =>
            store.Session(f("sessionGUID")) is { } s && s.UserID == f("userID") ? SessionReply(s) : Results.NotFound("no such session"));

        Post("/EyeTracking/AddNewAssessmentSessionInfo.php", (f, r) =>
        {
            var p = store.Participant(f("userID"));
            if (p == null || !int.TryParse(f("assessmentType"), out var type) || type < 0 || type >= Store.Types.Length)
                return Results.BadRequest("unknown participant or assessment type");
            var s = new Session { Guid = Guid.NewGuid().ToString().ToUpper(), UserID = p.Id, LogType = f("logType"), Type = type, DateTimeAdded = Now() };
            store.Sessions.Add(s);
            return SessionReply(s);
        });

        Post("/EyeTracking/UpdateAssessmentSessionInfo.php", (f, r) =>
        {
            if (store.Session(f("sessionGUID")) is not { } s || s.UserID != f("userID")) return Results.NotFound("no such session");
            s.Info[f("key")] = f("value");
            return SessionReply(s);
        });

        Post("/EyeTracking/GetAssessmentSessionState.php", (f, r) =>
        {
            var s = store.Session(f("assessmentSessionGUID")) ?? new Session { Type = int.TryParse(f("assessmentType"), out var t) && t >= 0 && t < Store.Types.Length ? t : 0 };
            return new { assessmentSessionState = store.NextTest(s), assessmentsStatuses = store.Statuses(s) };
        });

        Post("/EyeTracking/PostEyeTrackingAssessmentData.php", (f, r) =>
        {
            var a = store.Assessment(f("assessmentGUID"));
            (a.SessionGuid, a.UserID, a.MentorID, a.DateTimeAdded) = (f("sessionGUID"), f("userID"), f("mentorID"), Now());
            a.TestType = Store.TestType(f("testType"), f("rawData"));
            a.Debug = int.TryParse(f("debug"), out var d) ? d : 0;
            (a.RawName, a.ReportName) = (f("rawDataFilename"), f("reportDataFilename"));
            a.Files[a.RawName] = f("rawData");
            if (a.ReportName != "") a.Files[a.ReportName] = f("reportData");
            Console.WriteLine($"stored {a.TestType} of session {a.SessionGuid}: {a.RawName} ({f("rawData").Length} chars), {a.ReportName} ({f("reportData").Length} chars)");
            return new { status = "success", serverRawDataFile = FileURL(r, a, a.RawName), serverReportDataFile = FileURL(r, a, a.ReportName) };
        });

        Post("/EyeTracking/PostPupilSizeData.php", (f, r) =>
        {
            var a = store.Assessment(f("assessmentGUID"));
            a.SessionGuid ??= f("sessionGUID"); a.UserID ??= f("userID"); a.TestType ??= f("testType"); a.DateTimeAdded ??= Now();
            string raw = f("rawDataFilename"), report = f("reportDataFilename");
            if (raw != "") a.Files[raw] = f("rawData");
            if (report != "") a.Files[report] = f("reportData");
            Console.WriteLine($"stored pupil data of session {a.SessionGuid}: {raw} ({f("rawData").Length} chars), {report} ({f("reportData").Length} chars)");
            return new { status = "success", serverRawDataFile = FileURL(r, a, raw), serverReportDataFile = FileURL(r, a, report) };
        });

        Post("/EyeTracking/GetAssessmentFilesInfo.php", (f, r) =>
        {
            var collections = new Dictionary<string, object>();
            foreach (var s in store.Sessions.Where(s => s.UserID == f("userID")))
            {
                var tests = store.Tests(s);
                if (tests.Count == 0) continue;
                var p = store.Participant(s.UserID);
                collections[s.Guid] = new
                {
                    assessmentType = s.Type, assessmentTypeName = Store.Types[s.Type].Name, userName = p?.Name, userDOB = p?.Dob, userID = s.UserID,
                    mentorID = tests[^1].MentorID, debug = tests[^1].Debug, reportLink = store.NextTest(s) == 0 ? $"{BaseURL(r)}Reports/{s.Guid}" : "NOT_SET_YET",
                    sessionStarted = s.DateTimeAdded, sessionLastTestResult = f("addLastTestResultTimestamp") == "1" ? tests[^1].DateTimeAdded : null,
                    resultsReportVersion = 1,
                    filesInfo = tests.Select(a => new
                    {
                        dateTimeAdded = a.DateTimeAdded, testType = a.TestType, assessmentGUID = a.Guid,
                        serverRawDataFile = FileURL(r, a, a.RawName), serverReportDataFile = FileURL(r, a, a.ReportName),
                    }),
                };
            }
            return collections.Count == 0 ? "NO_RESULTS" : new { fileInfoCollections = collections };
        });

        Post("/EyeTracking/GetAssessmentFile.php", (f, r) =>
        {
            var url = (f("fileType") == "report_data" ? f("reportDataFullRemoteURL") : f("rawDataFullRemoteURL")).Split('/');
            if (url.Length < 2 || !store.Assessments.TryGetValue(url[^2], out var a)) return "ERROR_ASSESSMENT_DOES_NOT_EXIST";
            return a.Files.TryGetValue(Uri.UnescapeDataString(url[^1]), out var data) ? data : "ERROR_FILE_DOES_NOT_EXIST";
        });

        Post("/EyeTracking/GetAssessmentPermissionsData.php", (f, r) =>
        {
            var mentor = store.Mentor(f("tester_guid"));
            var types = mentor?.AssessmentTypes ?? Array.Empty<int>();
            return new
            {
                assessmentTypePermissions = new
                {
                    assessmentTypes = types, assessmentTypesOptions = types.Select(t => Store.Types[t].Name),
                    assessmentTypesNameIdentifiers = types.Select(t => Store.Types[t].Identifier), assessmentTypesDescriptions = types.Select(t => Store.Types[t].Description),
                },
                dataAccessLevel = mentor == null ? 0 : Array.IndexOf(Store.AccessLevels, mentor.DataAccessLevel),
            };
        });
        return app;
    }
}
