// Stand-in for Boomlagoon JSON's JSONArray: a list of JSON values, parsed from and written to JSON.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Boomlagoon.JSON
{
    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly List<JSONValue> values = new List<JSONValue>();

        public JSONArray()
        {
        }

        public JSONValue this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }

        public int Length
        {
            get { return values.Count; }
        }

        public void Add(JSONValue value)
        {
            values.Add(value);
        }

        public void Remove(int index)
        {
            // An index outside 0 to Length - 1 is ignored without any message, whereas
            // Boomlagoon's own JSONArray logs an error for it.
            if (index >= 0 && index < values.Count)
            {
                values.RemoveAt(index);
            }
        }

        public void Clear()
        {
            values.Clear();
        }

        /// <summary>Parses a JSON array; gives null when the text is not one.</summary>
        public static JSONArray Parse(string jsonString)
        {
            JSONValue value = JSONParser.Parse(jsonString);
            return value != null && value.Type == JSONValueType.Array ? value.Array : null;
        }

        public IEnumerator<JSONValue> GetEnumerator()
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
            builder.Append('[');
            for (int i = 0; i < values.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                if (values[i] == null)
                {
                    builder.Append("null");
                }
                else
                {
                    values[i].Write(builder);
                }
            }
            builder.Append(']');
        }
    }
}
