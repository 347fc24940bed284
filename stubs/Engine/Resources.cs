// Stands in for the engine's resources and assets: Resources.Load, text assets, sprites, textures, audio clips and sources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    // A TextAsset is Assets/Resources/<path>.json; anything else is a blank placeholder asset named after the path.
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(string, Type), Object> s_assets = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            string name = Path.GetFileName(path);
            if (systemTypeInstance == typeof(TextAsset))
            {
                // Only .json files are found in this stub, unlike Unity, which also loads text
                // assets from files such as .txt or .bytes.
                string file = Path.Combine(EngineHost.DataPath, "Resources", path + ".json");
                return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = name } : null;
            }
            if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                // A path with no prefab still gives a blank placeholder in this stub, unlike
                // Unity, where Load returns null for a missing resource.
                if (!s_prefabs.TryGetValue(path, out var prefab)) s_prefabs[path] = prefab = GameObject.Create(name, null, true, true);
                return systemTypeInstance == typeof(GameObject) ? prefab : prefab.GetComponent(systemTypeInstance);
            }
            if (!s_assets.TryGetValue((path, systemTypeInstance), out var asset))
            {
                asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
                asset.name = name;
                s_assets[(path, systemTypeInstance)] = asset;
            }
            return asset;
        }

        // One blank asset per file in the folder, named after it; a missing folder gives one named "0".
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(EngineHost.DataPath, "Resources", path);
            var names = Directory.Exists(dir)
                ? Directory.GetFiles(dir).Select(Path.GetFileNameWithoutExtension).Where(n => !n.StartsWith(".")).Distinct().OrderBy(n => n, StringComparer.Ordinal).ToArray()
                : new[] { "0" };
            return names.Select(n => { var a = (T)Activator.CreateInstance(typeof(T), true); a.name = n; return a; }).ToArray();
        }

        internal static void Clear() { s_prefabs.Clear(); s_assets.Clear(); }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    // Plays nothing; a clip counts as playing for its length (blank clips have length 0), a looped one until stopped.
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_clip;
        public AudioClip clip { get => m_clip; set => m_clip = value; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        bool m_playing, m_paused;
        double m_end = -1, m_oneShotEnd = -1, m_pausedAt;

        double Length(AudioClip c) => c ? c.length / Math.Max(Math.Abs(pitch), 0.01f) : 0;

        public void Play()
        {
            m_playing = m_clip;
            m_paused = false;
            m_end = EngineHost.s_time + Length(m_clip);
        }
        public void PlayOneShot(AudioClip clip)
        {
            if (!clip) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            m_oneShotEnd = Math.Max(m_oneShotEnd, EngineHost.s_time + Length(clip));
        }
        public void Stop() { m_playing = false; m_paused = false; m_oneShotEnd = -1; }
        public void Pause() { if (!m_paused) { m_paused = true; m_pausedAt = EngineHost.s_time; } }
        public void UnPause()
        {
            if (!m_paused) return;
            m_paused = false;
            double gap = EngineHost.s_time - m_pausedAt;
            m_end += gap;
            m_oneShotEnd += gap;
        }
        public bool isPlaying => !m_paused && ((m_playing && (loop || EngineHost.s_time < m_end)) || EngineHost.s_time < m_oneShotEnd);
    }
}
