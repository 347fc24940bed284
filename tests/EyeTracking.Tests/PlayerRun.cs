using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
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

    // Starts the player; commands are then typed with Send, as a user types them.
    public Session Start(string server, params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        if (server != null) { start.ArgumentList.Add("--server"); start.ArgumentList.Add(server); }
        foreach (string a in args) start.ArgumentList.Add(a);
        start.Environment["EYETRACKING_PREFS"] = PrefsPath;
        return new Session(Process.Start(start));
    }

    // Runs the commands (one a line), then quits, and gives back what the player printed.
    public string Run(string server, string commands, params string[] args)
    {
        using Session player = Start(server, args);
        player.Send(commands + "\nquit");
        return player.Finish();
    }

    public sealed class Session : IDisposable
    {
        readonly Process m_process;
        readonly StringBuilder m_output = new StringBuilder();

        public Session(Process process)
        {
            m_process = process;
            m_process.OutputDataReceived += (_, e) => { lock (m_output) m_output.Append(e.Data).Append('\n'); };
            m_process.ErrorDataReceived += (_, e) => { lock (m_output) m_output.Append(e.Data).Append('\n'); };
            m_process.BeginOutputReadLine();
            m_process.BeginErrorReadLine();
        }

        public string Output { get { lock (m_output) return m_output.ToString(); } }

        public void Send(string commands)
        {
            try
            {
                m_process.StandardInput.Write(commands.Replace("\r", "") + "\n");
                m_process.StandardInput.Flush();
            }
            catch (IOException) { } // the player has already ended
        }

        // Waits until the player has printed the text (or has ended), and gives back all it printed.
        public string WaitFor(string text, int seconds = 60)
        {
            var clock = Stopwatch.StartNew();
            while (!Output.Contains(text) && !m_process.HasExited && clock.Elapsed.TotalSeconds < seconds) Thread.Sleep(50);
            return Output;
        }

        // True once the player has ended by itself (its output then read to the end).
        public bool HasEnded(int seconds = 30)
        {
            if (!m_process.WaitForExit(seconds * 1000)) return false;
            m_process.WaitForExit();
            return true;
        }

        // Closes the input and waits for the player to end.
        public string Finish()
        {
            try { m_process.StandardInput.Close(); } catch (IOException) { }
            if (!m_process.WaitForExit(180_000)) m_process.Kill(true);
            m_process.WaitForExit();
            return Output;
        }

        public void Dispose()
        {
            if (!m_process.HasExited) m_process.Kill(true);
            m_process.Dispose();
        }
    }
}
