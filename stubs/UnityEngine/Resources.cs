// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject: assets read from the Resources folder
// (EngineSettings.ResourcesFolder). A text file is a TextAsset; "Name.prefab.json" is a prefab and
// "Name.asset.json" a ScriptableObject, both described for ObjectBuilder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)ObjectBuilder.NewInstance(type);
            EngineLoop.CallOptional(so, "Awake");
            EngineLoop.CallOptional(so, "OnEnable");
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }

    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".json", ".txt", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml" };
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(EngineSettings.ResourcesFolder, path);
            Object asset = LoadFile(file, path, systemTypeInstance);
            return Match(asset, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            T[] result = new T[all.Length];
            Array.Copy(all, result, all.Length);
            return result;
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> result = new List<Object>();
            string folder = Path.Combine(EngineSettings.ResourcesFolder, path);
            if (!Directory.Exists(folder))
                return result.ToArray();
            HashSet<string> seen = new HashSet<string>();
            foreach (string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                string relative = Path.GetRelativePath(EngineSettings.ResourcesFolder, f).Replace('\\', '/');
                string assetPath = StripExtension(relative);
                if (!seen.Add(assetPath))
                    continue;
                Object match = Match(LoadFile(Path.Combine(EngineSettings.ResourcesFolder, assetPath), assetPath, systemTypeInstance), systemTypeInstance);
                if (match != null)
                    result.Add(match);
            }
            return result.ToArray();
        }

        internal static void ClearCache()
        {
            s_Loaded.Clear();
        }

        /// <summary>
        /// The operation completes at once and nothing is freed, so the load cache is kept. Unity
        /// unloads unreferenced assets over time.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.InvokeCompleted();
            return op;
        }

        /// <summary>
        /// Does nothing, and the asset stays in the load cache. Unity frees the asset's loaded
        /// data.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        static string StripExtension(string relative)
        {
            foreach (string ext in new[] { ".prefab.json", ".asset.json" })
            {
                if (relative.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
                    return relative.Substring(0, relative.Length - ext.Length);
            }
            string e = Path.GetExtension(relative);
            return e.Length > 0 ? relative.Substring(0, relative.Length - e.Length) : relative;
        }

        static Object Match(Object asset, Type type)
        {
            if (asset == null || type.IsInstanceOfType(asset))
                return asset;
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type))
                return go.GetComponent(type);
            return null;
        }

        static Object LoadFile(string file, string path, Type type)
        {
            Object cached;
            if (s_Loaded.TryGetValue(path, out cached))
                return cached;
            Object asset = null;
            if (File.Exists(file + ".prefab.json"))
            {
                List<GameObject> roots = ObjectBuilder.Build(File.ReadAllText(file + ".prefab.json"), true);
                asset = roots.Count > 0 ? roots[0] : null;
            }
            else if (File.Exists(file + ".asset.json"))
                asset = LoadScriptableObject(File.ReadAllText(file + ".asset.json"));
            else if (type == typeof(Object) || type == typeof(TextAsset))
            {
                foreach (string ext in s_TextExtensions)
                {
                    if (File.Exists(file + ext))
                    {
                        asset = new TextAsset(File.ReadAllBytes(file + ext));
                        break;
                    }
                }
            }
            else if (!type.IsAbstract && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                // a texture, audio clip or the like: an empty object of the asked type, if such a file is there
                string dir = Path.GetDirectoryName(file);
                if (Directory.Exists(dir) && Directory.GetFiles(dir, Path.GetFileName(file) + ".*").Length > 0)
                    asset = (Object)ObjectBuilder.NewInstance(type);
            }
            if (asset == null)
                return null;
            asset.name = Path.GetFileName(path);
            s_Loaded[path] = asset;
            return asset;
        }

        // {"type": full name, "fields": {...}}
        static Object LoadScriptableObject(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                string typeName = doc.RootElement.GetProperty("type").GetString();
                Type type = ObjectBuilder.ResolveType(typeName);
                if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    Debug.Log("Engine: asset type " + typeName + " is not in the build");
                    return null;
                }
                ScriptableObject so = (ScriptableObject)ObjectBuilder.NewInstance(type);
                JsonElement fields;
                if (doc.RootElement.TryGetProperty("fields", out fields))
                    ObjectBuilder.SetFields(so, fields, null);
                ObjectBuilder.FillBlanks(so, null, 0);
                EngineLoop.CallOptional(so, "Awake");
                EngineLoop.CallOptional(so, "OnEnable");
                return so;
            }
        }
    }
}
