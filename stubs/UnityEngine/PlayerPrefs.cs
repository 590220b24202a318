// Stand-in for UnityEngine.PlayerPrefs: key/value pairs kept in a file (PlayerPrefs.txt) in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // kind: 'i' int, 'f' float, 's' string
        static Dictionary<string, KeyValuePair<char, string>> s_Values;

        static string FilePath
        {
            // Unity keeps these values in a platform store such as the Windows registry or a macOS
            // plist; this stub keeps them in one text file under EngineSettings.DataFolder, read
            // on first use.
            get { return Path.Combine(EngineSettings.DataFolder, "PlayerPrefs.txt"); }
        }

        static Dictionary<string, KeyValuePair<char, string>> Values
        {
            get
            {
                if (s_Values == null)
                    Reload();
                return s_Values;
            }
        }

        /// <summary>Reads the file again (when the data folder changes).</summary>
        internal static void Reload()
        {
            s_Values = new Dictionary<string, KeyValuePair<char, string>>();
            if (!File.Exists(FilePath))
                return;
            foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                // Each line holds a one-letter kind, the escaped key and the escaped value,
                // separated by tabs; lines of any other shape are dropped without an error.
                if (parts.Length == 3 && parts[0].Length == 1)
                    s_Values[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
            }
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, KeyValuePair<char, string>> pair in Values)
                sb.Append(pair.Value.Key).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value.Value)).Append('\n');
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        static bool TryGet(string key, char kind, out string value)
        {
            KeyValuePair<char, string> entry;
            if (key != null && Values.TryGetValue(key, out entry) && entry.Key == kind)
            {
                value = entry.Value;
                return true;
            }
            value = null;
            return false;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = new KeyValuePair<char, string>('i', value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string s;
            return TryGet(key, 'i', out s) ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = new KeyValuePair<char, string>('f', value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string s;
            return TryGet(key, 'f', out s) ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = new KeyValuePair<char, string>('s', value ?? string.Empty);
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            string s;
            return TryGet(key, 's', out s) ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return key != null && Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (key != null)
                Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }
    }
}
