// Stands in for Unity's serializer: the field copy of Instantiate and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    internal static class Serialization
    {
        // Public and [SerializeField] instance fields, up the class hierarchy, of types Unity serializes.
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) { return true; }
            if (t.IsArray) { return t.GetArrayRank() == 1 && Serializable(t.GetElementType()); }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { return Serializable(t.GetGenericArguments()[0]); }
            if (t.Namespace == "UnityEngine" && t.IsValueType) { return true; }
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface;
        }

        private static object Create(Type t) => Activator.CreateInstance(t, true);

        private static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        private static IList NewList(Type t, int count) =>
            t.IsArray ? Array.CreateInstance(t.GetElementType(), count) : (IList)Activator.CreateInstance(t);

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map));
            }
        }

        /// <summary>
        /// Unity stops serializing nested classes after a depth of ten and warns, but this
        /// recursion, like ToNode, has no such limit.
        /// </summary>
        private static object Copy(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value == null) { return null; }
            if (value is Object o) { return map.TryGetValue(o, out Object mapped) ? mapped : o; }
            if (type.IsValueType || value is string) { return value; }
            if (value is IList list)
            {
                IList copy = NewList(type, list.Count);
                for (int i = 0; i < list.Count; i++)
                {
                    object item = Copy(list[i], ElementType(type), map);
                    if (type.IsArray) { copy[i] = item; } else { copy.Add(item); }
                }
                return copy;
            }
            object nested = Create(value.GetType());
            CopyFields(value, nested, map);
            return nested;
        }

        // ---------- JSON ----------

        internal static JsonNode ToNode(object value, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type)) { return null; }
            if (type == typeof(string)) { return value == null ? null : JsonValue.Create((string)value); }
            if (type.IsEnum) { return JsonValue.Create(Convert.ToInt32(value)); }
            if (type == typeof(bool)) { return JsonValue.Create((bool)value); }
            if (type.IsPrimitive) { return JsonValue.Create(Convert.ToDouble(value)); }
            if (type.IsArray || type.IsGenericType)
            {
                var array = new JsonArray();
                foreach (object item in (IEnumerable)value ?? Array.Empty<object>())
                {
                    array.Add(ToNode(item, ElementType(type)));
                }
                return array;
            }
            // A null nested object is written as a new default one, as Unity does.
            value ??= Create(type);
            var node = new JsonObject();
            foreach (FieldInfo f in Fields(type))
            {
                // Unity's JsonUtility writes fields that reference a UnityEngine.Object as
                // instance IDs, but this stub leaves them out of the JSON, and Fill skips them
                // when reading.
                if (!typeof(Object).IsAssignableFrom(f.FieldType)) { node[f.Name] = ToNode(f.GetValue(value), f.FieldType); }
            }
            return node;
        }

        internal static object FromNode(JsonNode node, Type type)
        {
            if (type == typeof(string)) { return node?.GetValue<string>(); }
            if (node == null) { return type.IsValueType ? Activator.CreateInstance(type) : type.IsArray || type.IsGenericType ? NewList(type, 0) : Create(type); }
            if (type.IsEnum) { return Enum.ToObject(type, (int)node.GetValue<double>()); }
            if (type == typeof(bool)) { return node.GetValue<bool>(); }
            if (type.IsPrimitive) { return Convert.ChangeType(node.GetValue<double>(), type); }
            if (type.IsArray || type.IsGenericType)
            {
                var items = node.AsArray();
                IList list = NewList(type, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    object item = FromNode(items[i], ElementType(type));
                    if (type.IsArray) { list[i] = item; } else { list.Add(item); }
                }
                return list;
            }
            object result = Create(type);
            Fill(node.AsObject(), result);
            return result;
        }

        internal static void Fill(JsonObject node, object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (typeof(Object).IsAssignableFrom(f.FieldType)) { continue; }
                if (node.TryGetPropertyValue(f.Name, out JsonNode value)) { f.SetValue(target, FromNode(value, f.FieldType)); }
                else if (f.GetValue(target) == null && !f.FieldType.IsValueType && f.FieldType != typeof(string)) { f.SetValue(target, FromNode(null, f.FieldType)); }
            }
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => obj == null ? "" : Serialization.ToNode(obj, obj.GetType()).ToJsonString();

        /// <summary>
        /// Unity's JsonUtility rejects a top-level array or primitive type, but this stub parses
        /// any T through FromNode.
        /// </summary>
        public static T FromJson<T>(string json) => (T)Serialization.FromNode(JsonNode.Parse(json), typeof(T));
    }
}
