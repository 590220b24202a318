/*
 * Represents one JSON value as a tagged node, where type says which of str, n, b or the child
 * lists is meaningful. Objects keep keys and list as parallel lists, so index k of one matches
 * index k of the other; arrays use list only. A recursive parser turns text into this tree and
 * returns NULL nodes instead of throwing on most malformed input. Print walks the tree back into
 * compact JSON. Add and AddField build nodes, turning the node into an array or an object as
 * needed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Melteria.XsfClient.Extensions.JSONObject
{
    /// <summary>
    /// The JSONObject class of the XSF client: a JSON tree with parse and print.
    /// One JSON value: an object keeps keys and list side by side, an array keeps list only.
    /// ToString prints compact JSON, so a string value keeps its quotes.
    /// </summary>
    public class JSONObject
    {
        public enum Type
        {
            NULL,
            STRING,
            NUMBER,
            OBJECT,
            ARRAY,
            BOOL
        }

        public delegate void FieldNotFound(string name);

        public Type type = Type.NULL;
        /// <summary>
        /// Children in order; for an object, list[k] is the value of keys[k].
        /// </summary>
        public List<JSONObject> list;
        /// <summary>
        /// Keys may repeat, and nothing checks for duplicates.
        /// </summary>
        public List<string> keys;
        public string str;
        /// <summary>
        /// Every number is held as a double, integers included.
        /// </summary>
        public double n;
        public bool b;

        public long i
        {
            // The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
            get { return (long)n; }
        }

        public JSONObject()
        {
            type = Type.OBJECT;
            list = new List<JSONObject>();
            keys = new List<string>();
        }

        public JSONObject(Type t)
        {
            type = t;
            if (t == Type.OBJECT || t == Type.ARRAY)
            {
                list = new List<JSONObject>();
                keys = new List<string>();
            }
        }

        /// <summary>
        /// Copies the parsed node's fields into this instance, so the result matches what Create
        /// returns for the same text.
        /// </summary>
        public JSONObject(string text)
        {
            var parsed = Create(text, -2, false, false);
            type = parsed.type;
            list = parsed.list;
            keys = parsed.keys;
            str = parsed.str;
            n = parsed.n;
            b = parsed.b;
        }

        private static JSONObject Value(Type t)
        {
            return new JSONObject(t);
        }

        public static JSONObject Create(string text, int maxDepth, bool storeExcessLevels, bool strict)
        {
            // Null or empty text gives a NULL node. Otherwise the first value is parsed, and
            // anything after it is ignored.
            if (string.IsNullOrEmpty(text))
            {
                return Value(Type.NULL);
            }

            var pos = 0;
            var result = ParseValue(text, ref pos);
            return result;
        }

        public int Count
        {
            get { return list == null ? 0 : list.Count; }
        }

        public JSONObject this[int index]
        {
            // An index past the end, or a node with no list, gives null.
            get { return list != null && index < list.Count ? list[index] : null; }
        }

        public JSONObject this[string key]
        {
            get { return GetField(key); }
        }

        public bool HasField(string name)
        {
            return keys != null && keys.Contains(name);
        }

        public JSONObject GetField(string name)
        {
            if (type != Type.OBJECT || keys == null)
            {
                return null;
            }

            var index = keys.IndexOf(name);
            // IndexOf finds the first match, so with duplicate keys the earliest value wins.
            return index < 0 ? null : list[index];
        }

        public bool GetField(ref int field, string name, FieldNotFound fail = null)
        {
            var value = GetField(name);
            if (value != null && value.type == Type.NUMBER)
            {
                // The double is truncated, so 3.7 sets 3. On a miss or a non-number the field
                // keeps its old value and fail, if given, receives the name.
                field = (int)value.n;
                return true;
            }

            if (fail != null)
            {
                fail(name);
            }

            return false;
        }

        public void Add(JSONObject obj)
        {
            if (obj == null)
            {
                return;
            }

            // A scalar node becomes an array; its old str, n or b stay set but are no longer
            // printed.
            if (type != Type.ARRAY && type != Type.OBJECT)
            {
                type = Type.ARRAY;
            }

            if (list == null)
            {
                list = new List<JSONObject>();
            }

            list.Add(obj);
        }

        public void Add(string value)
        {
            Add(StringValue(value));
        }

        public void Add(int value)
        {
            Add(NumberValue(value));
        }

        public void Add(float value)
        {
            Add(FloatValue(value));
        }

        public void Add(bool value)
        {
            Add(BoolValue(value));
        }

        public void AddField(string name, JSONObject obj)
        {
            if (obj == null)
            {
                // A null value is stored as an explicit NULL node, so the key prints as null.
                obj = Value(Type.NULL);
            }

            if (type != Type.OBJECT)
            {
                // A non-object node is reset to an empty object, so any items it held in list are
                // dropped.
                type = Type.OBJECT;
                list = new List<JSONObject>();
                keys = new List<string>();
            }

            // Appends even if the key already exists; both entries are printed and GetField
            // returns the first.
            keys.Add(name);
            list.Add(obj);
        }

        public void AddField(string name, string value)
        {
            AddField(name, StringValue(value));
        }

        public void AddField(string name, int value)
        {
            AddField(name, NumberValue(value));
        }

        public void AddField(string name, long value)
        {
            AddField(name, NumberValue(value));
        }

        public void AddField(string name, float value)
        {
            AddField(name, FloatValue(value));
        }

        public void AddField(string name, bool value)
        {
            AddField(name, BoolValue(value));
        }

        /// <summary>
        /// Object fields as text: strings without their quotes, other values as printed.
        /// </summary>
        public Dictionary<string, string> ToDictionary()
        {
            var result = new Dictionary<string, string>();
            if (type != Type.OBJECT)
            {
                return result;
            }

            for (var k = 0; k < keys.Count; k++)
            {
                var value = list[k];
                // With duplicate keys the last value wins. For example, {"a":"x","b":1} maps a to
                // x and b to "1".
                result[keys[k]] = value.type == Type.STRING ? value.str : value.ToString();
            }

            return result;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            Print(builder);
            return builder.ToString();
        }

        private void Print(StringBuilder builder)
        {
            switch (type)
            {
                case Type.STRING:
                    PrintString(builder, str);
                    break;
                case Type.NUMBER:
                    // Round-trip format in the invariant culture: 3 prints as 3 and 1.5 prints as
                    // 1.5, never with a comma as the decimal separator.
                    builder.Append(n.ToString("R", CultureInfo.InvariantCulture));
                    break;
                case Type.BOOL:
                    builder.Append(b ? "true" : "false");
                    break;
                case Type.OBJECT:
                    builder.Append('{');
                    for (var k = 0; k < list.Count; k++)
                    {
                        if (k > 0)
                        {
                            builder.Append(',');
                        }

                        PrintString(builder, keys[k]);
                        builder.Append(':');
                        list[k].Print(builder);
                    }

                    builder.Append('}');
                    break;
                case Type.ARRAY:
                    builder.Append('[');
                    for (var k = 0; k < list.Count; k++)
                    {
                        if (k > 0)
                        {
                            builder.Append(',');
                        }

                        list[k].Print(builder);
                    }

                    builder.Append(']');
                    break;
                default:
                    builder.Append("null");
                    break;
            }
        }

        private static void PrintString(StringBuilder builder, string value)
        {
            builder.Append('"');
            // A null string prints as "".
            foreach (var c in value ?? string.Empty)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }

                        break;
                }
            }

            builder.Append('"');
        }

        private static JSONObject StringValue(string value)
        {
            var result = Value(Type.STRING);
            result.str = value;
            return result;
        }

        private static JSONObject NumberValue(double value)
        {
            var result = Value(Type.NUMBER);
            result.n = value;
            return result;
        }

        /// <summary>
        /// Goes through the float's shortest text, so 0.1f prints as 0.1.
        /// </summary>
        private static JSONObject FloatValue(float value)
        {
            // A direct cast would give 0.100000001490116 for 0.1f; parsing the float's round-trip
            // text gives the double 0.1 instead.
            return NumberValue(double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
        }

        private static JSONObject BoolValue(bool value)
        {
            var result = Value(Type.BOOL);
            result.b = value;
            return result;
        }

        #region parse

        private static void SkipSpace(string text, ref int pos)
        {
            // Uses char.IsWhiteSpace, so any Unicode space is skipped, not only the four JSON
            // whitespace characters.
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
        }

        /// <summary>
        /// Text that is not JSON gives a NULL value rather than an exception.
        /// </summary>
        private static JSONObject ParseValue(string text, ref int pos)
        {
            SkipSpace(text, ref pos);
            if (pos >= text.Length)
            {
                return Value(Type.NULL);
            }

            var c = text[pos];
            if (c == '{')
            {
                var obj = new JSONObject();
                pos++;
                SkipSpace(text, ref pos);
                if (pos < text.Length && text[pos] == '}')
                {
                    pos++;
                    return obj;
                }

                while (pos < text.Length)
                {
                    SkipSpace(text, ref pos);
                    var key = ParseString(text, ref pos);
                    SkipSpace(text, ref pos);
                    // A key with no following colon makes the whole object NULL and drops the
                    // fields already read. For example, {"a":1,} fails at the closing brace, where
                    // a key was expected.
                    if (pos >= text.Length || text[pos] != ':')
                    {
                        return Value(Type.NULL);
                    }

                    pos++;
                    obj.keys.Add(key);
                    obj.list.Add(ParseValue(text, ref pos));
                    SkipSpace(text, ref pos);
                    if (pos < text.Length && text[pos] == ',')
                    {
                        pos++;
                        continue;
                    }

                    // A missing closing brace is tolerated: parsing stops and the fields read so
                    // far are returned.
                    if (pos < text.Length && text[pos] == '}')
                    {
                        pos++;
                    }

                    break;
                }

                return obj;
            }

            if (c == '[')
            {
                var array = new JSONObject(Type.ARRAY);
                pos++;
                SkipSpace(text, ref pos);
                if (pos < text.Length && text[pos] == ']')
                {
                    pos++;
                    return array;
                }

                while (pos < text.Length)
                {
                    // A trailing comma, as in [1,], adds a NULL item: the next ParseValue sees
                    // ']', matches nothing and jumps to the end of the text.
                    array.list.Add(ParseValue(text, ref pos));
                    SkipSpace(text, ref pos);
                    if (pos < text.Length && text[pos] == ',')
                    {
                        pos++;
                        continue;
                    }

                    if (pos < text.Length && text[pos] == ']')
                    {
                        pos++;
                    }

                    break;
                }

                return array;
            }

            if (c == '"')
            {
                return StringValue(ParseString(text, ref pos));
            }

            // Literals are matched by prefix only, so "trueX" reads as true and leaves X for the
            // caller.
            if (string.CompareOrdinal(text, pos, "true", 0, 4) == 0)
            {
                pos += 4;
                return BoolValue(true);
            }

            if (string.CompareOrdinal(text, pos, "false", 0, 5) == 0)
            {
                pos += 5;
                return BoolValue(false);
            }

            if (string.CompareOrdinal(text, pos, "null", 0, 4) == 0)
            {
                pos += 4;
                return Value(Type.NULL);
            }

            var start = pos;
            // Takes the longest run of number characters and lets double.TryParse judge it: "1e3"
            // gives 1000, while "-" or "1-2" fails.
            while (pos < text.Length && "+-0123456789.eE".IndexOf(text[pos]) >= 0)
            {
                pos++;
            }

            double number;
            if (pos > start && double.TryParse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return NumberValue(number);
            }

            // Moving to the end stops every enclosing loop, so the rest of the text is discarded.
            pos = text.Length;
            return Value(Type.NULL);
        }

        private static string ParseString(string text, ref int pos)
        {
            // Where a key is expected but no quote is found, this returns empty text without
            // moving pos.
            if (pos >= text.Length || text[pos] != '"')
            {
                return string.Empty;
            }

            pos++;
            var builder = new StringBuilder();
            while (pos < text.Length && text[pos] != '"')
            {
                var c = text[pos++];
                // A backslash as the last character is kept as a literal backslash.
                if (c != '\\' || pos >= text.Length)
                {
                    builder.Append(c);
                    continue;
                }

                var e = text[pos++];
                switch (e)
                {
                    case 'n': builder.Append('\n'); break;
                    case 'r': builder.Append('\r'); break;
                    case 't': builder.Append('\t'); break;
                    case 'b': builder.Append('\b'); break;
                    case 'f': builder.Append('\f'); break;
                    case 'u':
                        // Non-hex digits make Convert.ToInt32 throw a FormatException. With fewer
                        // than four characters left, the u is dropped and what remains is read as
                        // plain text.
                        if (pos + 4 <= text.Length)
                        {
                            builder.Append((char)Convert.ToInt32(text.Substring(pos, 4), 16));
                            pos += 4;
                        }

                        break;
                    // Any other escaped character is kept as itself, so a backslash before a slash
                    // gives a slash and a backslash before a quote gives a quote.
                    default: builder.Append(e); break;
                }
            }

            // Steps past the closing quote. For unterminated text, pos ends one past the length,
            // and every later bounds check treats that as the end.
            pos++;
            return builder.ToString();
        }

        #endregion
    }
}
