using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;

// The server stand-in on a free loopback port, with the given settings (e.g. "--MinimumVersion", "9.0").
public sealed class TestServer : IDisposable
{
    readonly WebApplication m_app;
    public readonly string Url;
    public Store Store => m_app.Services.GetRequiredService<Store>();

    public TestServer(params string[] settings)
    {
        m_app = ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" }.Concat(settings).ToArray());
        m_app.StartAsync().GetAwaiter().GetResult();
        Url = m_app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + "/";
    }

    public void Dispose() => m_app.StopAsync().GetAwaiter().GetResult();
}

// The player as a user runs it: its own process, fed typed commands, with its own stored prefs.
public sealed class PlayerRun
{
    public readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "eyetracking-tests", Guid.NewGuid().ToString("N"), "PlayerPrefs.json");

    static PlayerRun()
    {
        // The user's install step for the configuration-app stand-in (README).
        string app = "/Applications/tobii_config.app";
        if (!Directory.Exists(app))
        {
            Directory.CreateDirectory("/Applications");
            File.CreateSymbolicLink(app, Path.Combine(UnityEngine.EngineHost.DataPath, "..", "stubs", "tobii_config.app"));
        }
    }

    // Runs the commands (one a line) and gives back what the player printed.
    public string Run(string server, string commands, params string[] args)
    {
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
        };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        if (server != null) { start.ArgumentList.Add("--server"); start.ArgumentList.Add(server); }
        foreach (string a in args) start.ArgumentList.Add(a);
        start.Environment["EYETRACKING_PREFS"] = PrefsPath;
        using Process player = Process.Start(start);
        Task<string> output = player.StandardOutput.ReadToEndAsync(), errors = player.StandardError.ReadToEndAsync();
        player.StandardInput.Write(commands.Replace("\r", "") + "\nquit\n");
        player.StandardInput.Close();
        if (!player.WaitForExit(180_000)) player.Kill(true);
        return output.Result + errors.Result;
    }
}
