// Stands in for the engine's object model: objects, game objects, components, behaviours, coroutines and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal readonly int m_id = System.Threading.Interlocked.Increment(ref s_nextId);
        internal bool m_destroyed;
        string m_name = "";

        public virtual string name { get => m_name; set => m_name = value; }
        public int GetInstanceID() => m_id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool Dead(Object o) => o is null || o.m_destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object ob ? this == ob : o is null && Dead(this);
        public override int GetHashCode() => m_id;

        // Destroyed objects leave the scene at the end of the frame.
        public static void Destroy(Object obj) { if (!Dead(obj)) EngineHost.s_pendingDestroy.Add(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For a non-root object, this stub marks its root, unlike Unity, which only warns and
            // keeps nothing.
            if (go) go.transform.root.gameObject.m_dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // The shallow copy keeps the original's name and instance ID, because the readonly id
            // field is copied, unlike Unity, which gives the clone a new instance ID.
            if (source is null) return (T)original.MemberwiseClone();
            var map = Serial.CloneTree(source);
            var root = (GameObject)map[source];
            root.name = source.name + "(Clone)";
            EngineHost.RefreshActive(root);
            return (T)map[original];
        }

        public static Object FindObjectOfType(Type type) =>
            EngineHost.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_components)
                .FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed);
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_live, m_placeholder, m_asset, m_dontDestroy;
        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when the tag is not defined in
        /// the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) { Init(name, null, false, false); m_live = activeInHierarchy; }
        GameObject(bool _) { }

        // A game object made by the engine itself: a placeholder, a child of one, an asset or a clone.
        internal static GameObject Create(string name, Transform parent, bool asset, bool placeholder)
        {
            var go = new GameObject(true);
            go.Init(name, parent, asset, placeholder);
            go.m_live = go.activeInHierarchy;
            return go;
        }

        void Init(string name, Transform parent, bool asset, bool placeholder)
        {
            this.name = name;
            m_asset = asset;
            m_placeholder = placeholder;
            // Every game object gets a RectTransform in this stub, unlike Unity, where an ordinary
            // game object gets a plain Transform.
            transform = new RectTransform { m_gameObject = this };
            m_components.Add(transform);
            if (!asset) EngineHost.s_objects.Add(this);
            transform.Attach(parent);
        }

        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy =>
            !m_asset && !m_destroyed && m_activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) return;
            m_activeSelf = value;
            EngineHost.RefreshActive(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return transform;
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour mb && !m_asset) EngineHost.s_behaviours.Add(mb);
            if (m_placeholder) Serial.Fill(c);
            if (m_live && c is Behaviour b) EngineHost.Activate(b);
            return c;
        }

        // On a placeholder a missing component is added, as the scene or prefab would have held it; not a
        // LayoutElement, which the program reads only as a mark of a fixed layout row, and not a second
        // control (button, toggle, field, scroll view) on an object that already is one.
        public T GetComponent<T>() => GetComponent(typeof(T)) is T t ? t : default;
        public Component GetComponent(Type type)
        {
            foreach (var c in m_components) if (type.IsInstanceOfType(c)) return c;
            if (!m_placeholder || m_destroyed || !typeof(Component).IsAssignableFrom(type) || type == typeof(UI.LayoutElement)) return null;
            if (IsControl(type) && m_components.Any(c => IsControl(c.GetType()))) return null;
            Type add = type == typeof(Collider) ? typeof(BoxCollider) : type;
            return add.IsAbstract ? null : AddComponent(add);
        }
        static bool IsControl(Type type) => typeof(UI.Selectable).IsAssignableFrom(type) || type == typeof(UI.ScrollRect);
        public bool TryGetComponent<T>(out T component)
        {
            component = m_components.OfType<T>().FirstOrDefault();
            return component != null;
        }
        public T[] GetComponents<T>() => m_components.OfType<T>().ToArray();

        public static GameObject Find(string name)
        {
            foreach (var go in EngineHost.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains('/'))
                {
                    string path = name.TrimStart('/');
                    int slash = path.IndexOf('/');
                    if (go.transform.parent is null && go.name == path.Substring(0, slash))
                    {
                        var t = go.transform.FindChild(path.Substring(slash + 1), false);
                        if (t && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                }
                else if (go.name == name) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true, m_awoken, m_enableCalled, m_started;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_gameObject is null || !m_gameObject.m_live || !m_awoken) return;
                if (value && !m_enableCalled) { m_enableCalled = true; EngineHost.Send(this, "OnEnable"); }
                else if (!value && m_enableCalled) { m_enableCalled = false; EngineHost.Send(this, "OnDisable"); }
            }
        }
        public bool isActiveAndEnabled => m_enabled && m_gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // The routine runs at once up to its first yield, then resumes after the frame's updates.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            EngineHost.s_coroutines.Add(c);
            c.Advance();
            return c;
        }
        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopCoroutine(IEnumerator routine) =>
            EngineHost.s_coroutines.Where(c => c.m_owner == this && c.m_routine == routine).ToList().ForEach(c => c.Stop());
        public void StopAllCoroutines() =>
            EngineHost.s_coroutines.Where(c => c.m_owner == this).ToList().ForEach(c => c.Stop());
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        volatile bool m_done;
        public bool isDone { get => m_done; internal set => m_done = value; }
        /// <summary>
        /// Progress jumps from 0 to 1 when the operation ends, unlike Unity, which also reports
        /// values in between.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal bool m_done;
        object m_wait;
        int m_waitFrame;
        double m_waitUntil;
        readonly List<Coroutine> m_waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_routine = routine; }

        internal bool Ready() => m_wait switch
        {
            Coroutine _ => false,
            WaitForSeconds _ => EngineHost.s_frame > m_waitFrame && EngineHost.s_time >= m_waitUntil - 1e-9,
            AsyncOperation op => EngineHost.s_frame > m_waitFrame && op.isDone,
            _ => EngineHost.s_frame > m_waitFrame,
        };

        internal void Advance()
        {
            while (!m_done)
            {
                bool more;
                try { more = m_routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (!more) { Finish(); return; }
                object y = m_routine.Current;
                m_wait = y;
                m_waitFrame = EngineHost.s_frame;
                if (y is WaitForSeconds w) m_waitUntil = EngineHost.s_time + w.m_seconds;
                if (y is IEnumerator nested) m_wait = y = m_owner.StartCoroutine(nested);
                if (y is Coroutine child)
                {
                    if (child.m_done) continue;
                    child.m_waiters.Add(this);
                }
                return;
            }
        }

        void Finish()
        {
            m_done = true;
            foreach (var w in m_waiters.ToArray()) if (!w.m_done) w.Advance();
        }

        internal void Stop() => m_done = true;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    /// <summary>
    /// The bounds are dropped in this stub, unlike Unity, whose RangeAttribute keeps them in its
    /// min and max fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    /// <summary>
    /// The type is dropped and AddComponent never adds it, unlike Unity, which adds required
    /// components automatically.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
