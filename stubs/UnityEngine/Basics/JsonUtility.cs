// Stand-in for UnityEngine.JsonUtility: public and [SerializeField] fields of [Serializable] types to and
// from JSON (System.Text.Json for the text; types with their own JsonConverter go through it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            return WriteObject(obj).ToJsonString(Plain);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            // Any type is created here, while Unity refuses types derived from UnityEngine.Object,
            // such as MonoBehaviour, and leaves them to FromJsonOverwrite.
            object obj = Activator.CreateInstance(type, true);
            ReadObject(JsonNode.Parse(json) as JsonObject, obj);
            return obj;
        }

        // Instance fields Unity would serialize, base class fields first.
        private static List<FieldInfo> Fields(Type t)
        {
            List<FieldInfo> list = t.BaseType != null && t.BaseType != typeof(object) && t.BaseType != typeof(ValueType)
                ? Fields(t.BaseType) : new List<FieldInfo>();
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                {
                    continue;
                }
                if (Supported(f.FieldType))
                {
                    list.Add(f);
                }
            }
            return list;
        }

        private static bool HasConverter(Type t) => t.IsDefined(typeof(JsonConverterAttribute), true);

        private static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            }
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        private static bool Supported(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || HasConverter(t))
            {
                return true;
            }
            Type e = ElementType(t);
            if (e != null)
            {
                return ElementType(e) == null && Supported(e);
            }
            // Fields that hold UnityEngine.Object references are left out here, while Unity writes
            // them as an instanceID.
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !typeof(Object).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System")
                && (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
        }

        /// <summary>
        /// Nesting has no depth limit here, while Unity stops serializing nested classes at a depth
        /// of ten.
        /// </summary>
        private static JsonObject WriteObject(object obj)
        {
            JsonObject o = new JsonObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                o[f.Name] = WriteValue(f.GetValue(obj), f.FieldType);
            }
            return o;
        }

        private static JsonNode WriteValue(object v, Type t)
        {
            if (HasConverter(t))
            {
                return JsonSerializer.SerializeToNode(v, t);
            }
            if (t.IsEnum)
            {
                return JsonValue.Create(Convert.ToInt64(v));
            }
            if (t == typeof(string))
            {
                return JsonValue.Create((string)v ?? "");
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                return JsonSerializer.SerializeToNode(v, t);
            }
            Type e = ElementType(t);
            if (e != null)
            {
                JsonArray a = new JsonArray();
                if (v != null)
                {
                    foreach (object item in (IEnumerable)v)
                    {
                        a.Add(WriteValue(item, e));
                    }
                }
                return a;
            }
            // Unity writes a null nested object as a default one.
            return WriteObject(v ?? Activator.CreateInstance(t, true));
        }

        private static void ReadObject(JsonObject o, object obj)
        {
            if (o == null)
            {
                return;
            }
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (o.TryGetPropertyValue(f.Name, out JsonNode n))
                {
                    f.SetValue(obj, ReadValue(n, f.FieldType, f.GetValue(obj)));
                }
            }
        }

        private static object ReadValue(JsonNode n, Type t, object current)
        {
            if (n == null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (HasConverter(t))
            {
                return n.Deserialize(t);
            }
            if (t.IsEnum)
            {
                return Enum.ToObject(t, n.GetValue<long>());
            }
            if (t.IsPrimitive || t == typeof(string) || t == typeof(decimal))
            {
                return n.Deserialize(t);
            }
            Type e = ElementType(t);
            if (e != null)
            {
                if (!(n is JsonArray a))
                {
                    return current;
                }
                IList list = t.IsArray ? Array.CreateInstance(e, a.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < a.Count; i++)
                {
                    object item = ReadValue(a[i], e, null);
                    if (t.IsArray)
                    {
                        list[i] = item;
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
                return list;
            }
            object obj = current ?? Activator.CreateInstance(t, true);
            ReadObject(n as JsonObject, obj);
            return obj;
        }
    }
}
