// Stand-in for the backend's database: JSON files in the data folder, read on each request and written back at once.
using System;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Files kept in the data folder:
    ///   users.json    {"users":{UID:{"uid","name","device_id","token","type"}},"devices":{DEVICE:UID},"sessions":{TOKEN:UID},"next":N}
    ///                 (a Facebook player's UID is its Facebook user id, and it has no device_id)
    ///   profiles/UID.json   the profile object the profile ops read and write (scores are its "_points_LEVEL" keys)
    ///   items/UID.json      the items object of the items protocol
    ///   gifts.json    {"begging":{UID:{TYPE:{"they_asked_me":[{"uid","name"}],"granted_for_me":[...]}}},"invited":{UID:[{"uid","name"}]}}
    ///   config.json   config values and A/B tests, see ContentHandlers; a test may edit it between requests
    ///   gdpr.json     {DEVICE:"approved"|"declined"}
    ///   campaigns.json, banners/   the cross-promo campaigns and their banner files, put there by hand; ucp.json what the
    ///                 game syncs with the cross-promo service (see TelemetryHandlers.CrossPromo)
    ///   counters.json {"umd":{"total":N,"by_type":{TYPE:N}},"md":{...},"logs":{...},"purchval":{...}}
    ///   logs/, umd/, md/, uploads/, backups/, purchval/   what the client sent, as received
    /// </summary>
    public class Store
    {
        public string DataDir { get; private set; }

        public Store(string dataDir)
        {
            DataDir = dataDir;
            Directory.CreateDirectory(DataDir);
            if (!File.Exists(PathOf("config.json")))
            {
                var config = new JsonObject();
                config["values"] = new JsonObject { ["debugPanel"] = false };
                config["ab_tests"] = new JsonObject();
                config["live_version"] = 0;
                config["is_critical"] = new JsonArray();
                config["inapps"] = new JsonArray();
                Save("config.json", config);
            }
        }

        public string PathOf(string name)
        {
            return Path.Combine(DataDir, name);
        }

        /// <summary>The object kept in the named file, or an empty object when there is none.</summary>
        public JsonObject Load(string name)
        {
            var path = PathOf(name);
            if (File.Exists(path))
            {
                var node = Server.ParseJson(File.ReadAllText(path));
                var obj = node as JsonObject;
                if (obj != null)
                {
                    return obj;
                }
                Console.Error.WriteLine("GameServer: {0} is not a JSON object, starting it empty", path);
            }
            return new JsonObject();
        }

        public void Save(string name, JsonNode node)
        {
            var path = PathOf(name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, Server.JsonText(node, true));
        }

        /// <summary>Keeps what a client sent under the folder, one file a message, named by time and a count.</summary>
        public string Keep(string folder, string suffix, byte[] data)
        {
            var dir = PathOf(folder);
            Directory.CreateDirectory(dir);
            var name = string.Format("{0:yyyyMMdd-HHmmss-fff}-{1}{2}", DateTime.UtcNow, Directory.GetFiles(dir).Length, suffix);
            File.WriteAllBytes(Path.Combine(dir, name), data);
            return name;
        }

        public string Keep(string folder, string suffix, string text)
        {
            return Keep(folder, suffix, Encoding.UTF8.GetBytes(text));
        }

        /// <summary>Adds one to counters.json under group.total and group.by_type[type].</summary>
        public void Count(string group, string type)
        {
            var counters = Load("counters.json");
            var entry = Child(counters, group);
            entry["total"] = (entry["total"] == null ? 0 : entry["total"].GetValue<int>()) + 1;
            var byType = Child(entry, "by_type");
            var key = string.IsNullOrEmpty(type) ? "unknown" : type;
            byType[key] = (byType[key] == null ? 0 : byType[key].GetValue<int>()) + 1;
            Save("counters.json", counters);
        }

        /// <summary>The object under key, created empty when missing or not an object.</summary>
        public static JsonObject Child(JsonObject parent, string key)
        {
            var child = parent[key] as JsonObject;
            if (child == null)
            {
                child = new JsonObject();
                parent[key] = child;
            }
            return child;
        }

        public static JsonArray ChildArray(JsonObject parent, string key)
        {
            var child = parent[key] as JsonArray;
            if (child == null)
            {
                child = new JsonArray();
                parent[key] = child;
            }
            return child;
        }
    }
}
