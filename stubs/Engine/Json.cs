// Stands in for the engine's JsonUtility: serialized fields, nested [Serializable] types, arrays, lists, enums as numbers.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4 }))
                WriteObject(w, obj, obj.GetType());
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            // Malformed text throws JsonException here, where Unity throws ArgumentException.
            using var doc = JsonDocument.Parse(json);
            return Read(doc.RootElement, type, null);
        }

        static void WriteObject(Utf8JsonWriter w, object obj, Type t)
        {
            w.WriteStartObject();
            foreach (var f in Serial.Fields(t))
            {
                w.WritePropertyName(f.Name);
                Write(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static void Write(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (Serial.ElementType(t) is Type e)
            {
                w.WriteStartArray();
                if (v != null) foreach (var item in (IEnumerable)v) Write(w, item, e);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Serial.New(t), t);
        }

        static object Read(JsonElement j, Type t, object existing)
        {
            switch (j.ValueKind)
            {
                case JsonValueKind.String when t == typeof(string): return j.GetString();
                case JsonValueKind.True:
                case JsonValueKind.False: return t == typeof(bool) ? j.GetBoolean() : existing;
                case JsonValueKind.Number when t.IsEnum: return Enum.ToObject(t, j.GetInt64());
                case JsonValueKind.Number when t.IsPrimitive: return Convert.ChangeType(j.GetDouble(), t);
                case JsonValueKind.Array when Serial.ElementType(t) is Type e:
                {
                    var list = Serial.NewList(t, e, j.GetArrayLength());
                    int i = 0;
                    foreach (var item in j.EnumerateArray())
                    {
                        object v = Read(item, e, e.IsValueType ? Serial.New(e) : null);
                        if (t.IsArray) list[i++] = v; else list.Add(v);
                    }
                    return list;
                }
                case JsonValueKind.Object when !typeof(Object).IsAssignableFrom(t) && Serial.ElementType(t) == null && !t.IsPrimitive:
                {
                    object obj = existing ?? Serial.New(t);
                    foreach (var f in Serial.Fields(t))
                        if (j.TryGetProperty(f.Name, out var p)) f.SetValue(obj, Read(p, f.FieldType, f.GetValue(obj)));
                    return obj;
                }
                default: return existing;
            }
        }
    }
}
