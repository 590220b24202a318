// Stand-in for Boomlagoon JSON's JSONValue and JSONValueType: one JSON value of any kind, written back as JSON.
using System.Globalization;
using System.Text;

namespace Boomlagoon.JSON
{
    public enum JSONValueType
    {
        String,
        Number,
        Object,
        Array,
        Boolean,
        Null
    }

    public class JSONValue
    {
        public JSONValueType Type { get; private set; }
        public string Str { get; set; }
        public double Number { get; set; }
        public JSONObject Obj { get; set; }
        public JSONArray Array { get; set; }
        public bool Boolean { get; set; }

        public JSONValue(JSONValueType type)
        {
            Type = type;
        }

        public JSONValue(string str)
        {
            if (str == null)
            {
                Type = JSONValueType.Null;
                return;
            }
            Type = JSONValueType.String;
            Str = str;
        }

        public JSONValue(double number)
        {
            Type = JSONValueType.Number;
            Number = number;
        }

        public JSONValue(JSONObject obj)
        {
            if (obj == null)
            {
                Type = JSONValueType.Null;
                return;
            }
            Type = JSONValueType.Object;
            Obj = obj;
        }

        public JSONValue(JSONArray array)
        {
            if (array == null)
            {
                Type = JSONValueType.Null;
                return;
            }
            Type = JSONValueType.Array;
            Array = array;
        }

        public JSONValue(bool boolean)
        {
            Type = JSONValueType.Boolean;
            Boolean = boolean;
        }

        public static implicit operator JSONValue(string str)
        {
            return new JSONValue(str);
        }

        public static implicit operator JSONValue(double number)
        {
            return new JSONValue(number);
        }

        public static implicit operator JSONValue(JSONObject obj)
        {
            return new JSONValue(obj);
        }

        public static implicit operator JSONValue(JSONArray array)
        {
            return new JSONValue(array);
        }

        public static implicit operator JSONValue(bool boolean)
        {
            return new JSONValue(boolean);
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            Write(builder);
            return builder.ToString();
        }

        internal void Write(StringBuilder builder)
        {
            switch (Type)
            {
                case JSONValueType.String:
                    WriteString(builder, Str);
                    break;
                case JSONValueType.Number:
                    builder.Append(Number.ToString("R", CultureInfo.InvariantCulture));
                    break;
                case JSONValueType.Object:
                    Obj.Write(builder);
                    break;
                case JSONValueType.Array:
                    Array.Write(builder);
                    break;
                case JSONValueType.Boolean:
                    builder.Append(Boolean ? "true" : "false");
                    break;
                default:
                    builder.Append("null");
                    break;
            }
        }

        internal static void WriteString(StringBuilder builder, string str)
        {
            builder.Append('"');
            foreach (char c in str)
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
    }
}
