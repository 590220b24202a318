// Stand-in for Boomlagoon JSON's parsing: reads JSON text into JSONValue/JSONObject/JSONArray; bad text gives null.
using System.Globalization;
using System.Text;

namespace Boomlagoon.JSON
{
    /// <summary>
    /// Parses JSON text by recursive descent into JSONValue, JSONObject and JSONArray, with one
    /// shared cursor, pos, that every reader moves forward through text as it consumes characters.
    /// Parse builds a fresh parser per call, reads one value, and then accepts it only if nothing
    /// but whitespace remains, so "1 2" gives null. ReadValue picks a reader from the first
    /// non-space character, and ReadObject and ReadArray call back into ReadValue for each member.
    /// Any reader that fails returns null, and each caller passes that null straight up. A number
    /// is the longest run of digits, signs, dots and exponent letters, parsed with invariant
    /// culture, so "1-2" gives null.
    /// </summary>
    internal class JSONParser
    {
        private readonly string text;
        private int pos;

        private JSONParser(string text)
        {
            this.text = text;
        }

        /// <summary>Gives the value the whole text holds, or null when the text is not JSON.</summary>
        public static JSONValue Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            var parser = new JSONParser(text);
            JSONValue value = parser.ReadValue();
            if (value == null)
            {
                return null;
            }
            parser.SkipSpace();
            return parser.pos == text.Length ? value : null;
        }

        private void SkipSpace()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
        }

        private bool ReadWord(string word)
        {
            if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0)
            {
                return false;
            }
            pos += word.Length;
            return true;
        }

        private JSONValue ReadValue()
        {
            SkipSpace();
            if (pos >= text.Length)
            {
                return null;
            }
            char c = text[pos];
            switch (c)
            {
                case '{':
                    JSONObject obj = ReadObject();
                    return obj != null ? new JSONValue(obj) : null;
                case '[':
                    JSONArray array = ReadArray();
                    return array != null ? new JSONValue(array) : null;
                case '"':
                    string str = ReadString();
                    return str != null ? new JSONValue(str) : null;
                case 't':
                    return ReadWord("true") ? new JSONValue(true) : null;
                case 'f':
                    return ReadWord("false") ? new JSONValue(false) : null;
                case 'n':
                    return ReadWord("null") ? new JSONValue(JSONValueType.Null) : null;
                default:
                    return ReadNumber();
            }
        }

        private JSONObject ReadObject()
        {
            var obj = new JSONObject();
            pos++;
            SkipSpace();
            if (pos < text.Length && text[pos] == '}')
            {
                pos++;
                return obj;
            }
            while (true)
            {
                SkipSpace();
                if (pos >= text.Length || text[pos] != '"')
                {
                    return null;
                }
                string key = ReadString();
                if (key == null)
                {
                    return null;
                }
                SkipSpace();
                if (pos >= text.Length || text[pos] != ':')
                {
                    return null;
                }
                pos++;
                JSONValue value = ReadValue();
                if (value == null)
                {
                    return null;
                }
                obj.Add(key, value);
                SkipSpace();
                if (pos >= text.Length)
                {
                    return null;
                }
                if (text[pos] == ',')
                {
                    pos++;
                    continue;
                }
                if (text[pos] == '}')
                {
                    pos++;
                    return obj;
                }
                return null;
            }
        }

        private JSONArray ReadArray()
        {
            var array = new JSONArray();
            pos++;
            SkipSpace();
            if (pos < text.Length && text[pos] == ']')
            {
                pos++;
                return array;
            }
            while (true)
            {
                JSONValue value = ReadValue();
                if (value == null)
                {
                    return null;
                }
                array.Add(value);
                SkipSpace();
                if (pos >= text.Length)
                {
                    return null;
                }
                if (text[pos] == ',')
                {
                    pos++;
                    continue;
                }
                if (text[pos] == ']')
                {
                    pos++;
                    return array;
                }
                return null;
            }
        }

        private string ReadString()
        {
            var builder = new StringBuilder();
            pos++;
            while (pos < text.Length)
            {
                char c = text[pos++];
                if (c == '"')
                {
                    return builder.ToString();
                }
                if (c != '\\')
                {
                    builder.Append(c);
                    continue;
                }
                if (pos >= text.Length)
                {
                    return null;
                }
                char e = text[pos++];
                switch (e)
                {
                    case '"': builder.Append('"'); break;
                    case '\\': builder.Append('\\'); break;
                    case '/': builder.Append('/'); break;
                    case 'n': builder.Append('\n'); break;
                    case 'r': builder.Append('\r'); break;
                    case 't': builder.Append('\t'); break;
                    case 'b': builder.Append('\b'); break;
                    case 'f': builder.Append('\f'); break;
                    case 'u':
                        int code;
                        if (pos + 4 > text.Length || !int.TryParse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                        {
                            return null;
                        }
                        builder.Append((char)code);
                        pos += 4;
                        break;
                    default:
                        return null;
                }
            }
            return null;
        }

        private JSONValue ReadNumber()
        {
            int start = pos;
            while (pos < text.Length && "+-0123456789.eE".IndexOf(text[pos]) >= 0)
            {
                pos++;
            }
            double number;
            if (pos == start || !double.TryParse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return null;
            }
            return new JSONValue(number);
        }
    }
}
