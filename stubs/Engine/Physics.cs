// Stands in for the engine's physics queries: box colliders, rays, raycasts and layer masks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider ? collider.transform : null;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Only these two layers have names in this stub; Unity's built-in layers such as "Ignore
        /// Raycast", "Water" or "UI" give -1 here.
        /// </summary>
        static readonly Dictionary<string, int> s_layers = new Dictionary<string, int> { ["Default"] = 0, ["TargetObject"] = 8 };
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };
        public static int NameToLayer(string layerName) => s_layers.TryGetValue(layerName, out int l) ? l : -1;
        public static string LayerToName(int layer) => s_layers.FirstOrDefault(p => p.Value == layer).Key ?? "";
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | (1 << l));
    }

    // A ray hits an enabled collider on an active object when it passes through its box (position, size times scale).
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static bool Raycast(Ray ray, float maxDistance, int layerMask) => Raycast(ray, out _, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool found = false;
            foreach (var go in EngineHost.SceneObjects())
            {
                if (!go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0) continue;
                foreach (var box in go.GetComponents<BoxCollider>())
                {
                    if (!box.enabled) continue;
                    // Boxes are tested as axis-aligned, ignoring the object's rotation, unlike
                    // Unity's oriented colliders, and colliders other than BoxCollider are never
                    // hit.
                    Vector3 scale = go.transform.lossyScale;
                    Vector3 c = go.transform.position + Vector3.Scale(scale, box.center);
                    Vector3 half = Vector3.Scale(box.size, scale) * 0.5f;
                    half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
                    if (Hit(ray, c - half, c + half, maxDistance, out float d) && (!found || d < hitInfo.distance))
                    {
                        found = true;
                        hitInfo = new RaycastHit { collider = box, distance = d, point = ray.GetPoint(d) };
                    }
                }
            }
            return found;
        }

        static bool Hit(Ray ray, Vector3 min, Vector3 max, float maxDistance, out float distance)
        {
            float near = 0f, far = maxDistance;
            distance = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
                float d = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
                float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) return false; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                near = Math.Max(near, t1);
                far = Math.Min(far, t2);
                if (near > far) return false;
            }
            // A ray that starts inside a box hits it here at distance 0, while Unity's Raycast
            // does not report a collider that the ray starts inside.
            distance = near;
            return true;
        }
    }
}
