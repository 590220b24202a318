// Stand-in for SimpleJSON's JSONNode, JSONClass, JSONArray and JSONData: builds a JSON tree and writes it as JSON text.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            Write(builder);
            return builder.ToString();
        }

        internal abstract void Write(StringBuilder builder);

        internal static void WriteNode(StringBuilder builder, JSONNode node)
        {
            if ((object)node == null)
            {
                builder.Append("null");
            }
            else
            {
                node.Write(builder);
            }
        }

        internal static void WriteString(StringBuilder builder, string s)
        {
            builder.Append('"');
            foreach (char c in s ?? "")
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

    public class JSONData : JSONNode
    {
        private readonly string value;

        public JSONData(string aData)
        {
            value = aData;
        }

        internal override void Write(StringBuilder builder)
        {
            WriteString(builder, value);
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public void Add(JSONNode aItem)
        {
            items.Add(aItem);
        }

        internal override void Write(StringBuilder builder)
        {
            builder.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                WriteNode(builder, items[i]);
            }
            builder.Append(']');
        }
    }

    public class JSONClass : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();

        /// <summary>Sets the item under the key, replacing one that is there.</summary>
        public void Add(string aKey, JSONNode aItem)
        {
            // A null or empty key is kept as given and written as an empty string in this stub,
            // unlike SimpleJSON, which files such an item under a new GUID key.
            items.RemoveAll(pair => pair.Key == aKey);
            items.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
        }

        internal override void Write(StringBuilder builder)
        {
            builder.Append('{');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                WriteString(builder, items[i].Key);
                builder.Append(':');
                WriteNode(builder, items[i].Value);
            }
            builder.Append('}');
        }
    }
}
