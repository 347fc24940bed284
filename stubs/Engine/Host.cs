// Stands in for the engine's player loop and scene manager; EngineHost is the hook the stand-in player drives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 1f / 60f;

        // Called with the scene's name after the old scene is unloaded; the player builds the scene's objects there.
        public static Action<string> SceneBuilder;
        public static bool QuitRequested { get; internal set; }
        public static bool Development { get; set; }
        public static Vector3 MousePosition { get; set; }

        static string s_dataPath, s_prefsPath;
        public static string DataPath { get => s_dataPath ??= FindDataPath(); set => s_dataPath = value; }
        public static string PrefsPath
        {
            // Prefs are kept in a JSON file, named by EYETRACKING_PREFS or placed under the user's
            // home folder, whereas Unity keeps PlayerPrefs in a platform store such as the Windows
            // registry or a macOS plist.
            get => s_prefsPath ??= Environment.GetEnvironmentVariable("EYETRACKING_PREFS") is string p && p.Length > 0 ? p
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".eyetracking", "PlayerPrefs.json");
            set { s_prefsPath = value; PlayerPrefs.Unload(); }
        }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Transform> s_roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Object> s_pendingDestroy = new List<Object>();
        internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        internal static readonly List<Task> s_requests = new List<Task>();
        internal static int s_frame;
        internal static double s_time;
        internal static string s_sceneName = "", s_pendingScene;
        internal static Camera s_mainCamera;
        static List<Behaviour> s_waking;
        static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

        public static void PressKey(KeyCode k) => s_keysDown.Add(k);
        public static GameObject CreatePlaceholder(string name) => GameObject.Create(name, null, false, true);
        // A placeholder prefab: outside the scene, no lifecycle; Instantiate makes live copies.
        public static GameObject CreatePrefab(string name) => GameObject.Create(name, null, true, true);
        public static IEnumerable<GameObject> RootObjects() => s_roots.Select(t => t.gameObject).Where(g => !g.m_destroyed).ToArray();
        internal static IEnumerable<GameObject> SceneObjects() => s_objects.ToArray();

        // Loads a scene at once (the first scene); SceneManager.LoadScene waits for the end of the frame.
        // As with a scene file, the objects the builder makes wake (Awake, OnEnable) only once it has
        // returned and their fields are set and wired.
        public static void LoadScene(string name)
        {
            foreach (var root in s_roots.ToArray()) if (!root.gameObject.m_dontDestroy) DestroyNow(root.gameObject);
            s_sceneName = name;
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.transform.position = new Vector3(0f, 0f, -10f);
            s_mainCamera = cam.AddComponent<Camera>();
            s_waking = new List<Behaviour>();
            try
            {
                SceneBuilder?.Invoke(name);
                foreach (var go in s_objects.Where(g => g.m_placeholder).ToArray())
                    foreach (var c in go.m_components.ToArray()) if (!Serial.IsEngine(c.GetType())) Serial.Wire(c);
            }
            finally
            {
                var waking = s_waking;
                s_waking = null;
                foreach (var b in waking) if (!b.m_destroyed && b.gameObject.m_live) Activate(b);
            }
        }

        // One frame: time moves on 1/60 s, then Start, Update, LateUpdate, coroutines, destroys and a pending scene load.
        public static void Step()
        {
            Task[] running;
            lock (s_requests) running = s_requests.Where(t => !t.IsCompleted).ToArray();
            Task.WaitAll(running, TimeSpan.FromSeconds(30));
            lock (s_requests) s_requests.RemoveAll(t => t.IsCompleted);

            s_frame++;
            // Time moves by exactly 1/60 s per Step whatever real time passes, whereas Unity's
            // frame time follows the real clock.
            s_time = s_frame / 60.0;
            for (int pass = 0; pass < 100; pass++)
            {
                var starting = s_behaviours.Where(b => !b.m_started && b.m_enabled && b.m_awoken && b.gameObject.m_live && !b.m_destroyed).ToArray();
                if (starting.Length == 0) break;
                foreach (var b in starting) if (!b.m_started) { b.m_started = true; Send(b, "Start"); }
            }
            Point();
            foreach (string message in new[] { "Update", "LateUpdate" })
                foreach (var b in s_behaviours.ToArray())
                    if (b.m_started && b.m_enabled && b.gameObject.m_live && !b.m_destroyed) Send(b, message);
            // Coroutines resume here after LateUpdate, whereas Unity resumes coroutines waiting on
            // yield return null after Update and before LateUpdate.
            foreach (var c in s_coroutines.ToArray())
                if (!c.m_done && c.Ready()) c.Advance();
            s_coroutines.RemoveAll(c => c.m_done);
            while (s_pendingDestroy.Count > 0)
            {
                var batch = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            if (s_pendingScene != null) { string scene = s_pendingScene; s_pendingScene = null; LoadScene(scene); }
            s_keysDown.Clear();
        }

        // The pointer, as the engine's event system moves it: the last-made active object under the mouse
        // that handles the pointer gets OnPointerEnter, and the one it leaves OnPointerExit.
        static GameObject s_pointed;
        static void Point()
        {
            Vector3 at = s_mainCamera != null ? s_mainCamera.ScreenToWorldPoint(MousePosition) : MousePosition;
            // The last-created live object wins if it has a RectTransform, an enter handler and a
            // rect holding the point, whereas Unity's event system picks its target by raycasting
            // through its raycasters and going by draw order.
            GameObject pointed = s_objects.LastOrDefault(g => g.m_live && !g.m_destroyed && g.transform is RectTransform r
                && g.GetComponents<EventSystems.IPointerEnterHandler>().Length > 0 && r.rect.Contains(at - r.position));
            if (pointed == s_pointed) return;
            if (s_pointed != null && !s_pointed.m_destroyed)
                foreach (var h in s_pointed.GetComponents<EventSystems.IPointerExitHandler>()) h.OnPointerExit(new EventSystems.PointerEventData());
            s_pointed = pointed;
            if (pointed != null)
                foreach (var h in pointed.GetComponents<EventSystems.IPointerEnterHandler>()) h.OnPointerEnter(new EventSystems.PointerEventData());
        }

        // Destroys everything and sets time back to 0, for several sessions in one process.
        public static void Reset()
        {
            for (int i = 0; i < 10 && s_roots.Count > 0; i++)
                foreach (var root in s_roots.ToArray()) DestroyNow(root.gameObject);
            s_objects.Clear(); s_roots.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_pendingDestroy.Clear();
            s_keysDown.Clear();
            lock (s_requests) s_requests.Clear();
            s_frame = 0; s_time = 0; s_sceneName = ""; s_pendingScene = null; s_mainCamera = null; s_waking = null; s_pointed = null;
            QuitRequested = false;
            MousePosition = Vector3.zero;
            TMPro.TMP_InputField.s_focused = null;
            Resources.Clear();
            PlayerPrefs.Unload();
        }

        internal static Camera MainCamera() =>
            s_mainCamera && s_mainCamera.isActiveAndEnabled ? s_mainCamera
            : SceneObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c);

        internal static Component FindInScene(Type t, Component except) =>
            SceneObjects().OrderBy(g => g.activeInHierarchy ? 0 : 1).SelectMany(g => g.m_components)
                .FirstOrDefault(c => t.IsInstanceOfType(c) && !c.m_destroyed && c != except);

        internal static void Activate(Behaviour b)
        {
            if (s_waking != null) { s_waking.Add(b); return; }
            if (!b.m_awoken) { b.m_awoken = true; Send(b, "Awake"); }
            if (b.m_enabled && !b.m_enableCalled && !b.m_destroyed && b.gameObject.m_live) { b.m_enableCalled = true; Send(b, "OnEnable"); }
        }

        // Keeps the lifecycle in step with activeInHierarchy: Awake/OnEnable on activation, OnDisable (and coroutines stop) on deactivation.
        internal static void RefreshActive(GameObject go)
        {
            bool now = go.activeInHierarchy;
            if (now == go.m_live) return;
            go.m_live = now;
            foreach (var c in go.m_components.ToArray())
            {
                if (!(c is Behaviour b) || b.m_destroyed) continue;
                if (now) Activate(b);
                else
                {
                    if (b.m_enableCalled) { b.m_enableCalled = false; Send(b, "OnDisable"); }
                    if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
            foreach (var child in go.transform.m_children.ToArray()) RefreshActive(child.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.m_destroyed) return;
            if (o is GameObject go)
            {
                foreach (var child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.m_components.ToArray()) if (!(c is Transform)) DestroyNow(c);
                go.transform.Detach();
                go.transform.m_destroyed = true;
                go.m_destroyed = true;
                go.m_live = false;
                s_objects.Remove(go);
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is Behaviour b)
                {
                    if (b.m_enableCalled) { b.m_enableCalled = false; Send(b, "OnDisable"); }
                    if (b.m_awoken) Send(b, "OnDestroy");
                }
                if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); s_behaviours.Remove(mb); }
                c.gameObject.m_components.Remove(c);
                c.m_destroyed = true;
            }
            else if (!(o is Component)) o.m_destroyed = true;
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (var b in s_behaviours.ToArray()) if (b.gameObject.m_live && !b.m_destroyed) Send(b, "OnApplicationQuit");
        }

        // Messages are found by name, private ones and ones declared in base classes included.
        internal static void Send(Behaviour b, string message)
        {
            if (!(b is MonoBehaviour mb)) return;
            var key = (b.GetType(), message);
            if (!s_messages.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_messages[key] = m;
            }
            if (m == null) return;
            try
            {
                if (m.Invoke(b, null) is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        static string FindDataPath()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "EyeTracking.csproj"))) return Path.Combine(d.FullName, "Assets");
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// This Scene carries only a name, whereas Unity's Scene also has members such as buildIndex,
    /// path and isLoaded.
    /// </summary>
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // Applied at the end of the current frame, as the engine does.
        public static void LoadScene(string sceneName) => EngineHost.s_pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = EngineHost.s_sceneName };
    }
}
