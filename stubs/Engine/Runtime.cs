// Stands in for the engine's runtime services: time, screen, camera, input, cursor, application, debug log, system info, player prefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    // One frame is 1/60 s of game time.
    public static class Time
    {
        public static float time => (float)EngineHost.s_time;
        public static float deltaTime => EngineHost.FrameTime;
        public static float smoothDeltaTime => EngineHost.FrameTime;
        public static int frameCount => EngineHost.s_frame;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here; Unity reports the size of the real window or display, which
        /// can change while running.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static bool fullScreen { get; set; } = true;
    }

    // Orthographic: one world unit per pixel, (0,0) at the screen centre.
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = Screen.height / 2f;
        public static Camera main => EngineHost.MainCamera();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Without orthographic, one unit per pixel is still used, whereas Unity's perspective
            // camera spreads x and y with distance.
            float unit = orthographic ? 2f * orthographicSize / Screen.height : 1f;
            var local = new Vector3((position.x - Screen.width / 2f) * unit, (position.y - Screen.height / 2f) * unit, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    // Keys pressed through the host are down, and held, for the next frame only.
    public static class Input
    {
        public static Vector3 mousePosition => EngineHost.MousePosition;
        public static bool GetKeyDown(KeyCode key) => EngineHost.s_keysDown.Contains(key);
        /// <summary>
        /// Reads the same set as GetKeyDown, so a key counts as held for one frame only; in Unity
        /// GetKey stays true until the key is released.
        /// </summary>
        public static bool GetKey(KeyCode key) => EngineHost.s_keysDown.Contains(key);
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static Texture2D texture { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Cursor.texture = texture;
    }

    public static class Application
    {
        public static string dataPath => EngineHost.DataPath;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Prints the URL instead of opening it in a browser as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        public static void Quit() => EngineHost.Quit();
    }

    public static class Debug
    {
        public static bool isDebugBuild => EngineHost.Development;
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
        /// <summary>
        /// Empty: nothing is drawn, where Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class SystemInfo
    {
        public static string deviceModel => Environment.MachineName;
    }

    // Kept in a JSON file (EngineHost.PrefsPath), written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_data;
        static readonly object s_lock = new object();

        static Dictionary<string, object> Data
        {
            get
            {
                if (s_data != null) return s_data;
                s_data = new Dictionary<string, object>();
                if (File.Exists(EngineHost.PrefsPath))
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(EngineHost.PrefsPath));
                    foreach (var p in doc.RootElement.EnumerateObject())
                        s_data[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.GetString();
                }
                return s_data;
            }
        }

        public static bool HasKey(string key) { lock (s_lock) return Data.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { lock (s_lock) return Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { lock (s_lock) return Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        /// <summary>
        /// Each set rewrites the whole file at once, where Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        public static void SetInt(string key, int value) { lock (s_lock) { Data[key] = value; Save(); } }
        public static void SetString(string key, string value) { lock (s_lock) { Data[key] = value; Save(); } }
        public static void DeleteKey(string key) { lock (s_lock) if (Data.Remove(key)) Save(); }

        public static void Save()
        {
            lock (s_lock)
            {
                var ms = new MemoryStream();
                using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (var kv in Data)
                        if (kv.Value is int i) w.WriteNumber(kv.Key, i); else w.WriteString(kv.Key, (string)kv.Value);
                    w.WriteEndObject();
                }
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(EngineHost.PrefsPath)));
                File.WriteAllText(EngineHost.PrefsPath, Encoding.UTF8.GetString(ms.ToArray()));
            }
        }

        internal static void Unload() { lock (s_lock) s_data = null; }
    }
}
