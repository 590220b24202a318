/*
 * Holds a flat map of debug config values keyed by name. Initialize layers the values in order:
 * the given defaults or JSON first, then the file at the path, so file values replace defaults key
 * by key. Update posts a query to the server. When the reply has an rc of 0 and an answer object,
 * the whole map is replaced by that answer, the answer is written to the path, and Updated is
 * raised. Get converts a stored value to the requested type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.Networking;

namespace Melteria.DebugConfig
{
    /// <summary>
    /// Debug config values asked from the server ("ask" with {"bbirdsv":{"debug_config":device}})
    /// and kept as JSON in the file at the path; defaults given at Initialize are replaced by the
    /// file and by the server values.
    /// </summary>
    public class DebugConfigImpl : IDebugConfigImp
    {
        private const string APP_NAME = "bbirdsv";
        private const string QUERY = "debug_config";

        /// <summary>
        /// JSON numbers are stored as double, strings as string and booleans as bool. Objects and
        /// arrays are stored as their JSON text, and JSON nulls are never stored.
        /// </summary>
        private Dictionary<string, object> _values = new Dictionary<string, object>();
        private string _path = string.Empty;

        public event Action Updated;

        public IEnumerable<string> Keys
        {
            get { return _values.Keys; }
        }

        /// <summary>
        /// A missing key gives null rather than throwing.
        /// </summary>
        public object this[string key]
        {
            get
            {
                object value;
                _values.TryGetValue(key, out value);
                return value;
            }
        }

        public void Initialize(string path)
        {
            _path = path;
            if (File.Exists(_path))
            {
                // Merges over the existing values, so keys absent from the file keep their
                // defaults. With no file at the path the map is left as it is.
                SetValues(File.ReadAllText(_path));
            }
        }

        public void Initialize(string path, string json)
        {
            // The JSON is applied before the file, so file values win over it.
            SetValues(json);
            Initialize(path);
        }

        public void Initialize(string path, Hashtable dflt)
        {
            foreach (DictionaryEntry entry in dflt)
            {
                // Keys are stored by their string form, so a Hashtable key 5 and the key "5" share
                // one entry, and the later one wins.
                _values[entry.Key.ToString()] = entry.Value;
            }
            Initialize(path);
        }

        public void Initialize(string path, Dictionary<string, object> dflt)
        {
            foreach (var pair in dflt)
            {
                _values[pair.Key] = pair.Value;
            }
            Initialize(path);
        }

        public T Get<T>(string key)
        {
            object value = this[key];
            // A missing key or a stored null gives default(T), for example 0 for int.
            if (value == null)
            {
                return default(T);
            }
            if (value is T)
            {
                return (T)value;
            }
            // Numbers are stored as double, so Get<int> converts them. Convert rounds to the
            // nearest integer with halves going to even: 2.5 gives 2 and 2.7 gives 3. A target
            // type that Convert cannot reach throws.
            return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        public void Update(string server, string device, Action<bool> callback)
        {
            var query = new JSONObject();
            query.Add(QUERY, device);
            var ev = new JSONObject();
            ev.Add(APP_NAME, query);

            var form = new WWWForm();
            form.AddField("event", ev.ToString());

            var request = UnityWebRequest.Post(string.Format("{0}/ask", server), form);
            // The request is captured so that OnUpdateComplete can read it and dispose it when it
            // completes.
            request.SendWebRequest().completed += operation => OnUpdateComplete(request, callback);
        }

        private void OnUpdateComplete(UnityWebRequest request, Action<bool> callback)
        {
            bool isSuccess = false;
            if (!request.isNetworkError && !request.isHttpError)
            {
                var response = JSONObject.Parse(request.downloadHandler.text);
                // Any other reply leaves the values and the file untouched and reports false.
                if (response != null && response.ContainsKey("rc") && (int)response.GetNumber("rc") == 0 && response.GetObject("answer") != null)
                {
                    var answer = response.GetObject("answer");
                    // Clearing first drops the defaults and the file values, so a key missing from
                    // the answer afterwards reads as null, or default(T) through Get.
                    _values.Clear();
                    SetValues(answer);
                    // Only the answer object is saved, so the next Initialize reads it back from
                    // the file.
                    Save(answer.ToString());
                    isSuccess = true;
                }
            }
            else
            {
                Debug.LogFormat("Debug config update error: {0}", request.error);
            }
            // Disposed before Updated and the callback run, so neither of them may use the
            // request.
            request.Dispose();

            // Updated fires only on success and before the callback. The callback receives true or
            // false in every case.
            if (isSuccess && Updated != null)
            {
                Updated();
            }
            if (callback != null)
            {
                callback(isSuccess);
            }
        }

        private void SetValues(string json)
        {
            var obj = JSONObject.Parse(json);
            if (obj != null)
            {
                SetValues(obj);
            }
        }

        private void SetValues(JSONObject obj)
        {
            foreach (var pair in obj)
            {
                object value = ToValue(pair.Value);
                // A JSON null skips the key and leaves any earlier value in place.
                if (value != null)
                {
                    _values[pair.Key] = value;
                }
            }
        }

        private static object ToValue(JSONValue value)
        {
            switch (value.Type)
            {
                case JSONValueType.String:
                    return value.Str;
                case JSONValueType.Number:
                    return value.Number;
                case JSONValueType.Boolean:
                    return value.Boolean;
                case JSONValueType.Null:
                    return null;
                default:
                    // Objects and arrays are kept as JSON text, so Get<string> returns them
                    // unparsed.
                    return value.ToString();
            }
        }

        private void Save(string json)
        {
            // With no path set, the values live in memory only.
            if (string.IsNullOrEmpty(_path))
            {
                return;
            }
            var directory = Path.GetDirectoryName(_path);
            if (!string.IsNullOrEmpty(directory))
            {
                // The folder is created first, because writing a file into a missing folder fails.
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(_path, json);
        }
    }
}
