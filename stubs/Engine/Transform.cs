// Stands in for the engine's transforms: hierarchy, sibling order, local and world placement, UI rectangles.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        [SerializeField] internal Vector3 m_localPosition;
        [SerializeField] internal Quaternion m_localRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_localScale = Vector3.one;

        internal Transform() { }

        public Transform parent { get => m_parent; set => SetParent(value); }
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        /// <summary>
        /// Walks a copy of the child list, so reparenting during a foreach skips no child, unlike
        /// Unity's live enumerator.
        /// </summary>
        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_parent is null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent is null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent is null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 lossyScale => m_parent is null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
            return m_parent is null ? inParent : m_parent.TransformPoint(inParent);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = m_parent is null ? p : m_parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_localRotation) * (inParent - m_localPosition);
            return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            Detach();
            Attach(p);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p is null ? Vector3.one : p.lossyScale;
                m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            EngineHost.RefreshActive(gameObject);
        }

        internal void Attach(Transform p)
        {
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            else if (!gameObject.m_asset) EngineHost.s_roots.Add(this);
        }
        internal void Detach()
        {
            if (m_parent != null) m_parent.m_children.Remove(this);
            else EngineHost.s_roots.Remove(this);
            m_parent = null;
        }

        List<Transform> Siblings => m_parent != null ? m_parent.m_children : EngineHost.s_roots;
        public int GetSiblingIndex() => Siblings.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            if (!s.Remove(this)) return;
            s.Insert(Mathf.Clamp(index, 0, s.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);

        // A '/' path walks down the children; on a placeholder a missing child is made.
        public Transform Find(string n) => FindChild(n, true);
        internal Transform FindChild(string path, bool create)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.m_children.Find(c => c.name == part);
                if (next is null && create && t.gameObject.m_placeholder)
                    next = GameObject.Create(part, t, t.gameObject.m_asset, true).transform;
                if (next is null) return null;
                t = next;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        [SerializeField] internal Vector2 m_sizeDelta = new Vector2(100f, 100f);
        [SerializeField] internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }
        public Vector2 pivot { get => m_pivot; set => m_pivot = value; }
        public Vector2 anchoredPosition
        {
            // With no anchors here this is just the local x and y, where Unity measures it from
            // the anchor reference point.
            get => new Vector2(m_localPosition.x, m_localPosition.y);
            set => m_localPosition = new Vector3(value.x, value.y, m_localPosition.z);
        }
        /// <summary>
        /// Size comes from sizeDelta alone; in Unity it also includes the parent's span between
        /// spread anchors.
        /// </summary>
        public Rect rect => new Rect(-m_pivot.x * m_sizeDelta.x, -m_pivot.y * m_sizeDelta.y, m_sizeDelta.x, m_sizeDelta.y);
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            // Writes the size straight into sizeDelta, where Unity first subtracts the anchor
            // span, so the two agree only when the anchors meet.
            if (axis == Axis.Horizontal) m_sizeDelta.x = size; else m_sizeDelta.y = size;
        }
    }
}
