// Stand-in for UnityEngine.JsonUtility: JSON to and from the fields Unity serialises (public fields and
// [SerializeField] private ones of [Serializable] types, arrays and List<T> of them, enums as numbers); read
// with System.Text.Json's JsonDocument, written by hand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            Type type = obj.GetType();
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum || type.IsArray || IsList(type))
                throw new ArgumentException("JSON must represent an object type.");
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj, type, prettyPrint, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum || type.IsArray || IsList(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = Create(type);
            using (JsonDocument doc = Parse(json))
                ReadInto(doc.RootElement, target, type, 0);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            using (JsonDocument doc = Parse(json))
                ReadInto(doc.RootElement, objectToOverwrite, objectToOverwrite.GetType(), 0);
        }

        static JsonDocument Parse(string json)
        {
            try
            {
                return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }

        // ---- which fields and types are serialised

        static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        static List<FieldInfo> Fields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object); t = t.BaseType)
                chain.Insert(0, t);
            List<FieldInfo> result = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!IsSerializable(f.FieldType, true)) continue;
                    result.Add(f);
                }
            }
            return result;
        }

        static bool IsSerializable(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum || type == typeof(decimal)) return type != typeof(IntPtr) && type != typeof(UIntPtr);
            if (type.IsArray) return allowCollection && type.GetArrayRank() == 1 && IsSerializable(type.GetElementType(), false);
            if (IsList(type)) return allowCollection && IsSerializable(type.GetGenericArguments()[0], false);
            // Fields that hold a UnityEngine.Object are left out of the JSON entirely. Unity's
            // JsonUtility writes such a reference as an object holding its instance ID.
            if (typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type)) return false;
            if (type.IsInterface || type.IsAbstract || type.IsGenericTypeDefinition) return false;
            if (IsDictionary(type)) return false;
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsDictionary(Type type)
        {
            return typeof(IDictionary).IsAssignableFrom(type);
        }

        static object Create(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) return ctor.Invoke(null);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- writing

        static void WriteObject(StringBuilder sb, object obj, Type type, bool pretty, int depth)
        {
            List<FieldInfo> fields = Fields(type);
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in fields)
            {
                object value = f.GetValue(obj);
                if (!IsValueWritable(f.FieldType, depth)) continue;
                if (!first) sb.Append(',');
                first = false;
                NewLine(sb, pretty, depth + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, value, f.FieldType, pretty, depth + 1);
            }
            if (!first) NewLine(sb, pretty, depth);
            sb.Append('}');
        }

        static bool IsValueWritable(Type type, int depth)
        {
            // nested objects stop at Unity's depth limit
            bool nested = !(type.IsPrimitive || type == typeof(string) || type.IsEnum || type == typeof(decimal));
            return !nested || depth < MaxDepth;
        }

        static void NewLine(StringBuilder sb, bool pretty, int depth)
        {
            if (!pretty) return;
            sb.Append('\n');
            sb.Append(' ', depth * 4);
        }

        static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int depth)
        {
            if (type == typeof(string))
            {
                WriteString(sb, (string)value ?? string.Empty);
                return;
            }
            if (type.IsEnum)
            {
                sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                return;
            }
            if (type == typeof(bool))
            {
                sb.Append((bool)value ? "true" : "false");
                return;
            }
            if (type == typeof(float))
            {
                sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
                return;
            }
            if (type == typeof(double))
            {
                sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
                return;
            }
            if (type == typeof(char))
            {
                sb.Append(((int)(char)value).ToString(CultureInfo.InvariantCulture));
                return;
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                return;
            }
            if (type.IsArray || IsList(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        NewLine(sb, pretty, depth + 1);
                        WriteValue(sb, item, element, pretty, depth + 1);
                    }
                }
                if (!first) NewLine(sb, pretty, depth);
                sb.Append(']');
                return;
            }
            WriteObject(sb, value ?? Create(type), type, pretty, depth);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---- reading

        static void ReadInto(JsonElement element, object target, Type type, int depth)
        {
            if (element.ValueKind != JsonValueKind.Object)
                throw new ArgumentException("JSON must represent an object type.");
            foreach (FieldInfo f in Fields(type))
            {
                JsonElement value;
                if (!element.TryGetProperty(f.Name, out value)) continue;
                object current = f.GetValue(target);
                object read;
                if (TryRead(value, f.FieldType, current, depth + 1, out read))
                    f.SetValue(target, read);
            }
        }

        static bool TryRead(JsonElement e, Type type, object current, int depth, out object result)
        {
            result = null;
            try
            {
                if (type == typeof(string))
                {
                    if (e.ValueKind == JsonValueKind.String) result = e.GetString();
                    else if (e.ValueKind == JsonValueKind.Null) result = string.Empty;
                    else result = e.GetRawText();
                    return true;
                }
                if (type == typeof(bool))
                {
                    if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) result = e.GetBoolean();
                    else if (e.ValueKind == JsonValueKind.Number) result = e.GetDouble() != 0;
                    else return false;
                    return true;
                }
                if (type.IsEnum)
                {
                    if (e.ValueKind == JsonValueKind.Number) result = Enum.ToObject(type, (long)e.GetDouble());
                    else if (e.ValueKind == JsonValueKind.String) result = Enum.Parse(type, e.GetString(), true);
                    else return false;
                    return true;
                }
                if (type.IsPrimitive || type == typeof(decimal))
                {
                    double d;
                    if (e.ValueKind == JsonValueKind.Number) d = e.GetDouble();
                    else if (e.ValueKind == JsonValueKind.String && double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) { }
                    else return false;
                    if (type == typeof(long) && e.ValueKind == JsonValueKind.Number && e.TryGetInt64(out long l)) result = l;
                    else if (type == typeof(ulong) && e.ValueKind == JsonValueKind.Number && e.TryGetUInt64(out ulong ul)) result = ul;
                    else if (type == typeof(char)) result = (char)(int)d;
                    else result = Convert.ChangeType(type == typeof(float) || type == typeof(double) || type == typeof(decimal) ? d : Math.Truncate(d), type, CultureInfo.InvariantCulture);
                    return true;
                }
                if (type.IsArray || IsList(type))
                {
                    if (e.ValueKind != JsonValueKind.Array) return false;
                    Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        object value;
                        if (!TryRead(item, element, null, depth + 1, out value)) value = element.IsValueType ? Activator.CreateInstance(element) : null;
                        list.Add(value);
                    }
                    if (!type.IsArray)
                    {
                        result = list;
                        return true;
                    }
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    result = array;
                    return true;
                }
                if (e.ValueKind != JsonValueKind.Object || depth > MaxDepth) return false;
                object target = current ?? Create(type);
                ReadInto(e, target, type, depth);
                result = target;
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException || ex is ArgumentException)
            {
                return false;
            }
        }
    }
}
