// Stands in for the engine's serializer: kept fields, prefab cloning, and placeholders (scene and prefab content) filling their fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serial
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;

        // Public or [SerializeField] instance fields, base classes included.
        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (var k = t; k != null && k != typeof(object) && k != typeof(Object) && k != typeof(Component); k = k.BaseType)
                foreach (var f in k.GetFields(Declared))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType))
                        yield return f;
        }

        internal static bool IsCustom(Type t) =>
            t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !t.IsPrimitive && !t.IsEnum
            && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;

        internal static Type ElementType(Type t) =>
            t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsCustom(t)) return true;
            Type e = ElementType(t);
            return e != null && ElementType(e) == null && IsSerializable(e);
        }

        internal static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static IList NewList(Type t, Type e, int count) =>
            t.IsArray ? Array.CreateInstance(e, count) : (IList)Activator.CreateInstance(t);

        // Instantiate: the tree is copied with its components; references into the tree point at the copies.
        internal static Dictionary<Object, Object> CloneTree(GameObject source)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            CloneObject(source, null, map, pairs);
            foreach (var (from, to) in pairs)
                foreach (var f in Fields(from.GetType()))
                    f.SetValue(to, CloneValue(f.GetValue(from), f.FieldType, map, 0));
            return map;
        }

        static void CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = GameObject.Create(src.name, parent, false, src.m_placeholder);
            dst.m_activeSelf = src.m_activeSelf;
            dst.m_live = false;
            dst.layer = src.layer;
            dst.tag = src.tag;
            map[src] = dst;
            map[src.transform] = dst.transform;
            pairs.Add((src.transform, dst.transform));
            foreach (var c in src.m_components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = dst;
                dst.m_components.Add(copy);
                if (copy is MonoBehaviour mb) EngineHost.s_behaviours.Add(mb);
                if (c is Behaviour b) ((Behaviour)copy).m_enabled = b.m_enabled;
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in src.transform.m_children.ToArray()) CloneObject(child.gameObject, dst.transform, map, pairs);
        }

        static object CloneValue(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            if (v is null || t.IsPrimitive || t.IsEnum || t == typeof(string)) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type e = ElementType(t);
            if (e != null)
            {
                var src = (IList)v;
                var list = NewList(t, e, src.Count);
                for (int i = 0; i < src.Count; i++)
                {
                    object item = CloneValue(src[i], e, map, depth + 1);
                    if (t.IsArray) list[i] = item; else list.Add(item);
                }
                return list;
            }
            if (depth > 8) return v;
            object copy = New(t);
            foreach (var f in Fields(t)) f.SetValue(copy, CloneValue(f.GetValue(v), f.FieldType, map, depth + 1));
            return copy;
        }

        // Placeholders: null serialized fields of the project's components are filled as the scene would have them.
        internal static void Fill(Component c)
        {
            if (IsEngine(c.GetType())) return;
            foreach (var f in Fields(c.GetType()))
                f.SetValue(c, FillValue(f.GetValue(c), f.FieldType, f.Name, c, 0));
        }

        static object FillValue(object v, Type t, string label, Component owner, int depth)
        {
            if (t == typeof(string)) return v ?? "";
            if (t.IsPrimitive || t.IsEnum || depth > 6) return v;
            if (typeof(Object).IsAssignableFrom(t)) return v as Object ?? Make(t, label, owner);
            Type e = ElementType(t);
            if (e != null)
            {
                if (v != null) return v;
                // A null list or array gets four placeholder items labelled like name[0] to
                // name[3], where Unity's serializer gives an empty one.
                var list = NewList(t, e, 4);
                for (int i = 0; i < 4; i++)
                {
                    object item = FillValue(e.IsValueType ? New(e) : null, e, label + "[" + i + "]", owner, depth + 1);
                    if (t.IsArray) list[i] = item; else list.Add(item);
                }
                return list;
            }
            if (!IsCustom(t)) return v;
            object obj = v ?? New(t);
            foreach (var f in Fields(t)) f.SetValue(obj, FillValue(f.GetValue(obj), f.FieldType, label + "." + f.Name, owner, depth + 1));
            return obj;
        }

        static Object Make(Type t, string label, Component self)
        {
            GameObject owner = self.gameObject;
            if (typeof(Component).IsAssignableFrom(t) && !IsEngine(t))
                return owner.m_asset ? null : EngineHost.FindInScene(t, self);
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                var child = owner.transform.FindChild(label, false)?.gameObject
                    ?? GameObject.Create(label, owner.transform, owner.m_asset, true);
                return t == typeof(GameObject) ? child : child.GetComponent(t);
            }
            if (t.IsAbstract) return null;
            var asset = (Object)Activator.CreateInstance(t, true);
            asset.name = label;
            return asset;
        }

        // After a scene is built, null fields of the project's component types are wired to the scene's components.
        internal static void Wire(Component c)
        {
            foreach (var f in Fields(c.GetType()))
                if (typeof(Component).IsAssignableFrom(f.FieldType) && !IsEngine(f.FieldType) && !(f.GetValue(c) as Object))
                    f.SetValue(c, EngineHost.FindInScene(f.FieldType, c));
        }
    }
}
