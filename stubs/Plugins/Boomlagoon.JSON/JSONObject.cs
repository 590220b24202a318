// Stand-in for Boomlagoon JSON's JSONObject: a map of JSON values by key, parsed from and written to JSON.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Boomlagoon.JSON
{
    public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
    {
        private readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

        public JSONObject()
        {
        }

        public JSONValue this[string key]
        {
            get { return GetValue(key); }
            set { values[key] = value ?? new JSONValue(JSONValueType.Null); }
        }

        public int Count
        {
            get { return values.Count; }
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>Gives the value under the key, or null when there is none.</summary>
        public JSONValue GetValue(string key)
        {
            JSONValue value;
            values.TryGetValue(key, out value);
            return value;
        }

        public string GetString(string key)
        {
            // A missing key, or a value of another type, gives the default below with no log
            // message, whereas Boomlagoon's JSONObject logs an error when the key is missing.
            JSONValue value = GetValue(key);
            return value != null && value.Type == JSONValueType.String ? value.Str : string.Empty;
        }

        public double GetNumber(string key)
        {
            JSONValue value = GetValue(key);
            return value != null && value.Type == JSONValueType.Number ? value.Number : double.NaN;
        }

        public JSONObject GetObject(string key)
        {
            JSONValue value = GetValue(key);
            return value != null && value.Type == JSONValueType.Object ? value.Obj : null;
        }

        public bool GetBoolean(string key)
        {
            JSONValue value = GetValue(key);
            return value != null && value.Type == JSONValueType.Boolean && value.Boolean;
        }

        public JSONArray GetArray(string key)
        {
            JSONValue value = GetValue(key);
            return value != null && value.Type == JSONValueType.Array ? value.Array : null;
        }

        /// <summary>Sets the value under the key, replacing one that is there.</summary>
        public void Add(string key, JSONValue value)
        {
            values[key] = value ?? new JSONValue(JSONValueType.Null);
        }

        public void Add(KeyValuePair<string, JSONValue> pair)
        {
            Add(pair.Key, pair.Value);
        }

        public void Remove(string key)
        {
            values.Remove(key);
        }

        public void Clear()
        {
            values.Clear();
        }

        /// <summary>Parses a JSON object; gives null when the text is not one.</summary>
        public static JSONObject Parse(string jsonString)
        {
            JSONValue value = JSONParser.Parse(jsonString);
            return value != null && value.Type == JSONValueType.Object ? value.Obj : null;
        }

        public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            Write(builder);
            return builder.ToString();
        }

        internal void Write(StringBuilder builder)
        {
            builder.Append('{');
            bool first = true;
            foreach (var pair in values)
            {
                if (!first)
                {
                    builder.Append(',');
                }
                first = false;
                JSONValue.WriteString(builder, pair.Key);
                builder.Append(':');
                pair.Value.Write(builder);
            }
            builder.Append('}');
        }
    }
}
