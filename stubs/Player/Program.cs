// Stands in for the engine's player (the host): builds the GameSystem prefab, opens the first scene,
// runs frames in real time and takes the typed commands of Commands.cs.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
    public const string FirstScene = "EntryPoint";

    public static GameObject GameSystemPrefab;

    public static int Main(string[] args)
    {
        string server = "http://127.0.0.1:5080/", scene = FirstScene;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
            else if (args[i] == "--development") EngineHost.Development = true;
            else if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
        }
        PointServerAt(server.EndsWith("/") ? server : server + "/");
        GameSystemPrefab = BuildGameSystemPrefab();
        SceneTable.Prefabs();
        EngineHost.SceneBuilder = SceneTable.Build;
        EngineHost.LoadScene(scene);

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        long frames = 0;
        while (!EngineHost.QuitRequested)
        {
            if (lines.TryTake(out string command))
            {
                Commands.Run(command);
                continue;
            }
            if (lines.IsCompleted) { Commands.Run("quit"); continue; }
            EngineHost.Step();
            frames++;
            // Real time between commands: one frame every 1/60 s of the wall clock.
            long ahead = frames * 1000 / 60 - clock.ElapsedMilliseconds;
            if (ahead > 0) Thread.Sleep((int)ahead);
            else if (ahead < -100) { clock.Restart(); frames = 0; }
        }
        return 0;
    }

    // Every build's app-server and cortex URLs point at the one server given.
    static void PointServerAt(string server)
    {
        GameSystem.debugAppServerURL = GameSystem.stagingAppServerURL = GameSystem.productionAppServerURL = server;
        GameSystem.debugCortexURL = GameSystem.stagingCortexURL = GameSystem.productionCortexURL =
            server + "cortex/" + GameSystem.cortexVersion + "/";
    }

    // The GameSystem prefab: one object with the system, both controllers and the fader;
    // controller data Mouse at 0 and Tobii at 1, controller type Tobii.
    static GameObject BuildGameSystemPrefab()
    {
        GameObject prefab = EngineHost.CreatePrefab("GameSystem");
        var gameSystem = prefab.AddComponent<GameSystem>();
        var mouse = prefab.AddComponent<MouseController>();
        var tobii = prefab.AddComponent<TobiiController>();
        prefab.AddComponent<FadeManager>();
        var flags = BindingFlags.Instance | BindingFlags.NonPublic;
        FieldInfo dataField = typeof(GameSystem).GetField("m_controllerData", flags);
        Type dataType = dataField.FieldType.GetElementType();
        var data = Array.CreateInstance(dataType, 2);
        data.SetValue(Activator.CreateInstance(dataType, GameSystem.ControllerType.Mouse, mouse), 0);
        data.SetValue(Activator.CreateInstance(dataType, GameSystem.ControllerType.Tobii, tobii), 1);
        dataField.SetValue(gameSystem, data);
        typeof(GameSystem).GetField("m_controllerType", flags).SetValue(gameSystem, GameSystem.ControllerType.Tobii);
        return prefab;
    }
}
