// Stand-in for the XSF server's file, version and config protocols and its static file host, serving the --files folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Files are served from the --files folder at /files/PATH (*json in the client's CryptoScript
    /// form, see ServedBytes) and at /uploads/bbirdsv/PATH (the stored bytes, the layout the client's
    /// content updates use). Links carry an MD5 (lowercase hex, as the client's FileVersionManager
    /// computes of the copy it keeps): "?MD5" from /link and "?version=MD5" from /versions, of what the
    /// /files/ link gives; "?version=MD5" from /dir, of the stored file, which the client's file
    /// updater fetches from /uploads/bbirdsv/.
    ///
    /// config.json in the data folder (written with defaults on first start; a test may edit it):
    ///   {"values":{"debugPanel":false,...},              config values (/ask debug_config)
    ///    "ab_tests":{CONFIG_NAME:{"config_version":ID,"mask":M,"value":{"group":G,...}}},   A/B tests (/ask_and_compare)
    ///    "live_version":N,"is_critical":[N,...],          app version (/ask application_updates)
    ///    "inapps":[{"sku","name","price","window","currency_type","desc","types":[{"type","value"}]}]}   (/ask store)
    /// </summary>
    public class ContentHandlers
    {
        private const string AppName = "bbirdsv";

        private readonly Server _server;

        public ContentHandlers(Server server)
        {
            _server = server;
        }

        private Store Store { get { return _server.Store; } }

        #region files

        /// <summary>GET /files/PATH or /uploads/bbirdsv/PATH: the file's bytes, 404 when missing.</summary>
        public Response ServeFile(Request request)
        {
            var segments = request.Segments.Skip(1);
            if (request.Segments[0] == "uploads")
            {
                if (request.Segments.Length < 2 || request.Segments[1] != AppName)
                {
                    return null;
                }
                segments = segments.Skip(1);
            }
            var path = FullPath(string.Join("/", segments));
            if (path == null || !File.Exists(path))
            {
                return null;
            }
            var bytes = request.Segments[0] == "files" ? ServedBytes(path) : File.ReadAllBytes(path);
            return Response.Bytes(bytes, "application/octet-stream");
        }

        /// <summary>
        /// The bytes a /files/ link gives. The client reads what it fetches through those links
        /// (XSFHttpManager.GetFileAsString/GetFileAsJson) with CryptoScript.Decrypt and keeps them so,
        /// as its first-run seed copy does; the files folder holds the data plain, so a *json file is
        /// sent in that form. /uploads/bbirdsv/ sends the stored bytes: the client reads
        /// LevelsChangeLog.json from there as plain text and writes the content updates it fetches
        /// there into its data folder as they come, so files put under Content/ must already be in
        /// the client's form.
        /// </summary>
        private static byte[] ServedBytes(string path)
        {
            var bytes = File.ReadAllBytes(path);
            return path.EndsWith("json", StringComparison.Ordinal) ? ClientCrypt(bytes) : bytes;
        }

        private static readonly byte[] ClientKey = Encoding.ASCII.GetBytes("bubble-shooter-save-key");

        /// <summary>The client's CryptoScript.Crypt (src/BubbleBirds5/Encryption): XOR with its key, then Base64.</summary>
        private static byte[] ClientCrypt(byte[] data)
        {
            var result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ ClientKey[i % ClientKey.Length]);
            }
            return Encoding.ASCII.GetBytes(Convert.ToBase64String(result));
        }

        /// <summary>The MD5 of what the file's /files/ link gives, as the client hashes the copy it keeps.</summary>
        private static string ServedMd5(string path)
        {
            using (var md5 = MD5.Create())
            {
                return Hex(md5.ComputeHash(ServedBytes(path)));
            }
        }

        /// <summary>The full path of a path relative to the files folder, or null when it leaves the folder.</summary>
        private string FullPath(string relative)
        {
            var full = Path.GetFullPath(Path.Combine(_server.FilesDir, relative.TrimStart('/')));
            var inside = full == _server.FilesDir || full.StartsWith(_server.FilesDir + Path.DirectorySeparatorChar, StringComparison.Ordinal);
            return inside ? full : null;
        }

        private string Relative(string full)
        {
            return full.Substring(_server.FilesDir.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
        }

        private static string FileUrl(Request request, string relative)
        {
            return string.Format("{0}/files/{1}", request.BaseUrl, string.Join("/", relative.Split('/').Select(Uri.EscapeDataString)));
        }

        public static string Md5(string path)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                return Hex(md5.ComputeHash(stream));
            }
        }

        private static string Sha1(string path)
        {
            using (var sha1 = SHA1.Create())
            using (var stream = File.OpenRead(path))
            {
                return Hex(sha1.ComputeHash(stream));
            }
        }

        private static string Hex(byte[] hash)
        {
            var builder = new StringBuilder();
            foreach (var b in hash)
            {
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }

        /// <summary>
        /// POST /link — request: form path=RELATIVE_PATH.
        /// answer: {"rc":0,"data":{"link":"http://HOST/files/RELATIVE_PATH?MD5","md5":MD5}};
        /// {"rc":4,"msg":"no such file"} when the files folder lacks it.
        /// </summary>
        public Response Link(Request request)
        {
            var relative = request.Field("path");
            var full = string.IsNullOrEmpty(relative) ? null : FullPath(relative);
            if (full == null || !File.Exists(full))
            {
                return Response.Error(4, "no such file " + relative);
            }
            var md5 = ServedMd5(full);
            return Response.Ok(new JsonObject
            {
                ["data"] = new JsonObject { ["link"] = FileUrl(request, Relative(full)) + "?" + md5, ["md5"] = md5 },
            });
        }

        /// <summary>
        /// POST /dir — request: form (or query) path=RELATIVE_FOLDER, recursive=true|false.
        /// answer: {"rc":0,"data":{"links":["http://HOST/files/RELATIVE_FOLDER/FILE?version=MD5",...]}}
        /// (an empty list when the folder is missing).
        /// </summary>
        public Response Dir(Request request)
        {
            var relative = request.Field("path") ?? string.Empty;
            var recursive = string.Equals(request.Field("recursive"), "true", StringComparison.OrdinalIgnoreCase);
            var full = FullPath(relative);
            var links = new JsonArray();
            if (full != null && Directory.Exists(full))
            {
                var files = Directory.GetFiles(full, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                foreach (var file in files.OrderBy(f => f, StringComparer.Ordinal))
                {
                    links.Add(FileUrl(request, Relative(file)) + "?version=" + Md5(file));
                }
            }
            return Response.Ok(new JsonObject { ["data"] = new JsonObject { ["links"] = links } });
        }

        /// <summary>
        /// POST /versions — request: form data={"FILE_NAME":"FOLDER"} (FOLDER "/" is the top of the
        /// files folder).
        /// answer: {"rc":0,"answer":{FILE_NAME:{"link":"http://HOST/files/FOLDER/FILE_NAME?version=MD5","version":MD5}}}
        /// with only the files that exist.
        /// </summary>
        public Response Versions(Request request)
        {
            var data = Server.ParseJson(request.Field("data")) as JsonObject;
            if (data == null)
            {
                return Response.Error(XsfHandlers.RcBadEvent, "data must be a JSON object");
            }
            var answer = new JsonObject();
            foreach (var pair in Server.Pairs(data))
            {
                var folder = pair.Value == null ? string.Empty : pair.Value.ToString().Trim('/');
                var full = FullPath(folder.Length == 0 ? pair.Key : folder + "/" + pair.Key);
                if (full != null && File.Exists(full))
                {
                    var md5 = ServedMd5(full);
                    answer[pair.Key] = new JsonObject { ["link"] = FileUrl(request, Relative(full)) + "?version=" + md5, ["version"] = md5 };
                }
            }
            return Response.Answer(answer);
        }

        /// <summary>
        /// POST /archive — request: form files=["RELATIVE_PATH",...] (a JSON array), save=1.
        /// Zips the listed files (and the files of listed folders) that exist into
        /// archives/MD5_OF_LIST.zip in the data folder, entries named by their relative paths.
        /// answer: {"rc":0,"download_path":"archives/MD5_OF_LIST.zip"} (served at /archives/, see ServeArchive);
        /// {"rc":4} when none of them exists.
        /// </summary>
        public Response Archive(Request request)
        {
            var list = Server.ParseJson(request.Field("files")) as JsonArray;
            if (list == null)
            {
                return Response.Error(XsfHandlers.RcBadEvent, "files must be a JSON array");
            }
            var found = new List<string>();
            foreach (var item in list.Where(x => x != null))
            {
                var full = FullPath(item.ToString());
                if (full != null && File.Exists(full))
                {
                    found.Add(full);
                }
                else if (full != null && Directory.Exists(full))
                {
                    found.AddRange(Directory.GetFiles(full, "*", SearchOption.AllDirectories));
                }
            }
            if (found.Count == 0)
            {
                return Response.Error(4, "none of the files exists");
            }

            string name;
            using (var md5 = MD5.Create())
            {
                name = Hex(md5.ComputeHash(Encoding.UTF8.GetBytes(list.ToJsonString())));
            }
            var relative = "archives/" + name + ".zip";
            var zipPath = Store.PathOf(relative);
            Directory.CreateDirectory(Path.GetDirectoryName(zipPath));
            if (File.Exists(zipPath))
            {
                File.Delete(zipPath);
            }
            using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                foreach (var file in found.Distinct())
                {
                    zip.CreateEntryFromFile(file, Relative(file));
                }
            }
            return Response.Ok(new JsonObject { ["download_path"] = relative });
        }

        /// <summary>GET /archives/NAME.zip: an archive /archive made, 404 when missing.</summary>
        public Response ServeArchive(Request request)
        {
            if (request.Segments.Length != 2 || request.Segments[1] != Path.GetFileName(request.Segments[1]))
            {
                return null;
            }
            var path = Store.PathOf("archives/" + request.Segments[1]);
            return File.Exists(path) ? Response.Bytes(File.ReadAllBytes(path), "application/octet-stream") : null;
        }

        /// <summary>
        /// POST /upload — request: form path=NAME and data=TEXT, or a raw body. Kept in the data
        /// folder under uploads/ (never into the files folder).
        /// answer: {"rc":0,"data":{"path":KEPT_FILE_NAME}}
        /// </summary>
        public Response Upload(Request request)
        {
            var data = request.Field("data");
            var suffix = "-" + Path.GetFileName(request.Field("path") ?? "upload.bin");
            var kept = data != null ? Store.Keep("uploads", suffix, data) : Store.Keep("uploads", suffix, request.Body);
            return Response.Ok(new JsonObject { ["data"] = new JsonObject { ["path"] = kept } });
        }

        /// <summary>
        /// POST /backup — request: any form fields (uid/token identify the player). Kept as one JSON
        /// object of the fields under backups/.
        /// answer: {"rc":0,"data":{"path":KEPT_FILE_NAME}}
        /// </summary>
        public Response Backup(Request request)
        {
            var fields = new JsonObject();
            foreach (var pair in request.Fields)
            {
                fields[pair.Key] = pair.Value;
            }
            var kept = Store.Keep("backups", ".json", Server.JsonText(fields));
            return Response.Ok(new JsonObject { ["data"] = new JsonObject { ["path"] = kept } });
        }

        #endregion

        #region ask and ask_and_compare

        /// <summary>
        /// POST /ask (also /ask/SERVER_VERSION) — request: form event={"bbirdsv":QUERY}.
        /// The answer is {"rc":0,"answer":ANSWER} with ANSWER by QUERY:
        ///   {"debug_config":DEVICE_ID}       -> config.json "values" ({"debugPanel":false,...})
        ///   {"application_updates":PLATFORM} -> {"live_version":N,"is_critical":[N,...]} from config.json
        ///   {"store":PLATFORM}               -> config.json "inapps" (an array)
        ///   {"images":""}                    -> {NAME:{"hash":MD5,"way":"files/images/NAME"}} for files/images/*
        ///   "SELECTION_KEY" (a string)       -> {NAME:{"way":"files/SELECTION_KEY/NAME"}} for the files in
        ///                                       that folder ("way" is relative to the server address)
        ///   {"game_configs":[...]}           -> as /ask_and_compare
        /// </summary>
        public Response Ask(Request request)
        {
            var ev = Server.ParseJson(request.Field("event")) as JsonObject;
            var query = ev == null ? null : ev[AppName];
            if (query == null)
            {
                return Response.Error(XsfHandlers.RcBadEvent, "event must be JSON with a bbirdsv query");
            }
            var config = Store.Load("config.json");

            var asked = query as JsonObject;
            if (asked == null)
            {
                var answer = new JsonObject();
                foreach (var file in FolderFiles(query.ToString()))
                {
                    answer[Path.GetFileName(file)] = new JsonObject { ["way"] = "files/" + Relative(file) };
                }
                return Response.Answer(answer);
            }
            if (asked["debug_config"] != null)
            {
                return Response.Answer(config["values"] == null ? new JsonObject() : config["values"].DeepClone());
            }
            if (asked["application_updates"] != null)
            {
                return Response.Answer(new JsonObject
                {
                    ["live_version"] = config["live_version"] == null ? JsonValue.Create(0) : config["live_version"].DeepClone(),
                    ["is_critical"] = config["is_critical"] == null ? new JsonArray() : config["is_critical"].DeepClone(),
                });
            }
            if (asked["store"] != null)
            {
                return Response.Answer(config["inapps"] == null ? new JsonArray() : config["inapps"].DeepClone());
            }
            if (asked["images"] != null)
            {
                var answer = new JsonObject();
                foreach (var file in FolderFiles("images"))
                {
                    answer[Path.GetFileName(file)] = new JsonObject { ["hash"] = Md5(file), ["way"] = "files/" + Relative(file) };
                }
                return Response.Answer(answer);
            }
            if (asked["game_configs"] != null)
            {
                return AskAndCompare(request);
            }
            return Response.Error(XsfHandlers.RcBadEvent, "unknown ask query");
        }

        /// <summary>
        /// POST /ask_and_compare (also /ask_and_compare/SERVER_VERSION)
        /// A/B config: request form event={"bbirdsv":{"game_configs":[{"CONFIG_NAME":"1"}]}},
        ///   platform=P, uid/analytics_user_id/infinario_user_id, version.
        ///   answer: {"rc":0,"answer":{"P_CONFIG_NAME":"http://HOST/abtest/P_CONFIG_NAME.json"}} for each
        ///   config named in config.json "ab_tests" (a name not there is left out). That link serves
        ///   {"config_version":ID,"mask":M,"value":"VALUE_AS_JSON_TEXT"} (value given as an object in
        ///   config.json is sent as its JSON text, as the client parses it).
        /// Levels sync: request form event={"bbirdsv":{"SELECTION_KEY":[{"ID":"SHA1"},...]}} plus the same
        ///   id fields. answer: {"rc":0,"answer":{"ID":"http://HOST/files/SELECTION_KEY/FILE",...}} for every
        ///   file in files/SELECTION_KEY whose SHA1 differs from the one sent (or was not sent); ID is
        ///   the file name without its extension.
        /// </summary>
        public Response AskAndCompare(Request request)
        {
            var ev = Server.ParseJson(request.Field("event")) as JsonObject;
            var query = ev == null ? null : ev[AppName] as JsonObject;
            if (query == null)
            {
                return Response.Error(XsfHandlers.RcBadEvent, "event must be JSON with a bbirdsv object");
            }

            var answer = new JsonObject();
            var configs = query["game_configs"] as JsonArray;
            if (configs != null)
            {
                var tests = Store.Load("config.json")["ab_tests"] as JsonObject ?? new JsonObject();
                var platform = request.Field("platform") ?? "googleplay";
                foreach (var entry in configs.OfType<JsonObject>())
                {
                    foreach (var pair in Server.Pairs(entry))
                    {
                        if (tests[pair.Key] != null)
                        {
                            var name = platform + "_" + pair.Key;
                            answer[name] = string.Format("{0}/abtest/{1}.json", request.BaseUrl, Uri.EscapeDataString(name));
                        }
                    }
                }
                return Response.Answer(answer);
            }

            foreach (var selection in Server.Pairs(query))
            {
                var known = new Dictionary<string, string>();
                var hashes = selection.Value as JsonArray;
                if (hashes != null)
                {
                    foreach (var item in hashes.OfType<JsonObject>())
                    {
                        foreach (var pair in Server.Pairs(item))
                        {
                            known[pair.Key] = pair.Value == null ? string.Empty : pair.Value.ToString();
                        }
                    }
                }
                foreach (var file in FolderFiles(selection.Key))
                {
                    var id = Path.GetFileNameWithoutExtension(file);
                    string sha1;
                    if (!known.TryGetValue(id, out sha1) || !string.Equals(sha1, Sha1(file), StringComparison.OrdinalIgnoreCase))
                    {
                        answer[id] = FileUrl(request, Relative(file));
                    }
                }
            }
            return Response.Answer(answer);
        }

        /// <summary>
        /// GET /abtest/PLATFORM_CONFIG_NAME.json — the A/B test from config.json "ab_tests", see
        /// AskAndCompare; 404 when config.json has no such test.
        /// </summary>
        public Response AbTestFile(Request request)
        {
            if (request.Segments.Length != 2 || !request.Segments[1].EndsWith(".json", StringComparison.Ordinal))
            {
                return null;
            }
            var name = request.Segments[1].Substring(0, request.Segments[1].Length - 5);
            var tests = Store.Load("config.json")["ab_tests"] as JsonObject ?? new JsonObject();
            foreach (var pair in Server.Pairs(tests))
            {
                var test = pair.Value as JsonObject;
                if (test == null || !name.EndsWith("_" + pair.Key, StringComparison.Ordinal))
                {
                    continue;
                }
                var file = (JsonObject)test.DeepClone();
                var value = file["value"];
                if (value is JsonObject || value is JsonArray)
                {
                    file["value"] = Server.JsonText(value);
                }
                return Response.Json(file);
            }
            return null;
        }

        private IEnumerable<string> FolderFiles(string relative)
        {
            var full = FullPath(relative);
            if (full == null || !Directory.Exists(full))
            {
                return new string[0];
            }
            return Directory.GetFiles(full).OrderBy(f => f, StringComparer.Ordinal);
        }

        #endregion
    }
}
