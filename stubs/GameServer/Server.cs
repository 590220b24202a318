// Stand-in for the game's backend hosts: listens on 127.0.0.1, parses the request and routes it by its first path segment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// One request as the handlers see it: path segments, the form or query fields, the raw body and
    /// the session cookie. Form fields come from a urlencoded body, a multipart/form-data body or the
    /// query string.
    /// </summary>
    public class Request
    {
        public string Method;
        public string Path;
        public string[] Segments;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public byte[] Body = new byte[0];
        public string ContentType = string.Empty;
        public string Cookie = string.Empty;
        /// <summary>Scheme, host and port the client used, e.g. http://127.0.0.1:5080.</summary>
        public string BaseUrl;

        public string Field(string name)
        {
            string value;
            return Fields.TryGetValue(name, out value) ? value : null;
        }

        public string BodyText { get { return Encoding.UTF8.GetString(Body); } }
    }

    /// <summary>What a handler answers: status, content type, body and extra headers.</summary>
    public class Response
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = new byte[0];
        public Dictionary<string, string> Headers = new Dictionary<string, string>();

        public static Response Json(JsonNode node)
        {
            return new Response { Body = Encoding.UTF8.GetBytes(Server.JsonText(node)) };
        }

        /// <summary>An XSF reply: {"rc":0,...fields}.</summary>
        public static Response Ok(JsonObject fields)
        {
            var root = new JsonObject();
            root["rc"] = 0;
            root["msg"] = "ok";
            if (fields != null)
            {
                foreach (var pair in Server.Pairs(fields))
                {
                    root[pair.Key] = pair.Value == null ? null : pair.Value.DeepClone();
                }
            }
            return Json(root);
        }

        /// <summary>An XSF reply with {"rc":0,"answer":...}, read by the client's XsfAnswerModel.</summary>
        public static Response Answer(JsonNode answer)
        {
            var root = new JsonObject();
            root["rc"] = 0;
            root["msg"] = "ok";
            root["answer"] = answer;
            return Json(root);
        }

        /// <summary>An XSF refusal: HTTP 200 with a non-zero rc, which the client's modules report as an error.</summary>
        public static Response Error(int rc, string message)
        {
            var root = new JsonObject();
            root["rc"] = rc;
            root["msg"] = message;
            root["error"] = message;
            return Json(root);
        }

        public static Response Text(int status, string text)
        {
            return new Response { Status = status, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes(text) };
        }

        public static Response Bytes(byte[] bytes, string contentType)
        {
            return new Response { ContentType = contentType, Body = bytes };
        }
    }

    /// <summary>
    /// The server: Start binds http://127.0.0.1:PORT/ and answers one request at a time on a
    /// background thread; Stop closes it. State lives in JSON files under the data folder, files to
    /// download under the files folder.
    /// </summary>
    public class Server
    {
        private HttpListener _listener;
        private Thread _thread;
        private Dictionary<string, Func<Request, Response>> _routes;

        public string BaseUrl { get; private set; }
        public Store Store { get; private set; }
        public string FilesDir { get; private set; }

        public void Start(int port, string dataDir, string filesDir)
        {
            Store = new Store(Path.GetFullPath(dataDir));
            FilesDir = Path.GetFullPath(filesDir);
            Directory.CreateDirectory(FilesDir);
            BaseUrl = string.Format("http://127.0.0.1:{0}", port);

            var xsf = new XsfHandlers(this);
            var content = new ContentHandlers(this);
            var telemetry = new TelemetryHandlers(this);
            _routes = new Dictionary<string, Func<Request, Response>>
            {
                { "authorize", xsf.AnonymousAuth },
                { "register", xsf.FacebookAuth },
                { "check_fb_token", xsf.CheckFbToken },
                { "fb_token_update", xsf.CheckFbToken },
                { "user", xsf.User },
                { "profile", xsf.Profile },
                { "items", xsf.Items },
                { "progress", xsf.Progress },
                { "do", xsf.Do },
                { "invite", xsf.Invite },
                { "scores", xsf.Scores },
                { "ranking", xsf.Ranking },
                { "time", xsf.Time },
                { "purchval", xsf.PurchVal },
                { "payable", xsf.Payable },
                { "versions", content.Versions },
                { "dir", content.Dir },
                { "link", content.Link },
                { "archive", content.Archive },
                { "archives", content.ServeArchive },
                { "upload", content.Upload },
                { "backup", content.Backup },
                { "ask", content.Ask },
                { "ask_and_compare", content.AskAndCompare },
                { "abtest", content.AbTestFile },
                { "files", content.ServeFile },
                { "uploads", content.ServeFile },
                { "gdpr", telemetry.Gdpr },
                { "event", telemetry.LogUpload },
                { "umd", telemetry.Umd },
                { "md", telemetry.MdEvent },
                { "ucp", telemetry.CrossPromo },
            };

            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            _thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener == null)
            {
                return;
            }
            _listener.Stop();
            _listener.Close();
            _listener = null;
            if (_thread != null)
            {
                _thread.Join(2000);
                _thread = null;
            }
        }

        private void Loop()
        {
            var listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("GameServer: {0} {1} failed: {2}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, ex);
                    TryWrite(context, Response.Text(500, ex.Message));
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = ReadRequest(context.Request);
            Func<Request, Response> route;
            Response response;
            if (request.Segments.Length > 0 && _routes.TryGetValue(request.Segments[0], out route))
            {
                lock (Store)
                {
                    response = route(request);
                }
            }
            else
            {
                response = null;
            }

            if (response == null)
            {
                Console.WriteLine("GameServer: unknown path {0} {1}", request.Method, request.Path);
                response = Response.Text(404, "unknown path " + request.Path);
            }
            TryWrite(context, response);
        }

        private static void TryWrite(HttpListenerContext context, Response response)
        {
            try
            {
                var output = context.Response;
                output.StatusCode = response.Status;
                output.ContentType = response.ContentType;
                foreach (var header in response.Headers)
                {
                    output.AddHeader(header.Key, header.Value);
                }
                output.ContentLength64 = response.Body.Length;
                output.OutputStream.Write(response.Body, 0, response.Body.Length);
                output.Close();
            }
            catch (Exception)
            {
            }
        }

        private static Request ReadRequest(HttpListenerRequest raw)
        {
            var request = new Request
            {
                Method = raw.HttpMethod,
                Path = raw.Url.AbsolutePath,
                ContentType = raw.ContentType ?? string.Empty,
                Cookie = raw.Headers["Cookie"] ?? string.Empty,
                BaseUrl = raw.Url.GetLeftPart(UriPartial.Authority),
            };
            request.Segments = request.Path.Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < request.Segments.Length; i++)
            {
                request.Segments[i] = Uri.UnescapeDataString(request.Segments[i]);
            }

            using (var memory = new MemoryStream())
            {
                raw.InputStream.CopyTo(memory);
                request.Body = memory.ToArray();
            }

            ParseUrlEncoded(raw.Url.Query.TrimStart('?'), request.Fields);
            if (request.ContentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                ParseMultipartForm(request);
            }
            else if (!request.ContentType.StartsWith("application/octet-stream", StringComparison.OrdinalIgnoreCase)
                     && !request.ContentType.StartsWith("multipart/mixed", StringComparison.OrdinalIgnoreCase))
            {
                // The client's WWW/UnityWebRequest posts send urlencoded forms; a raw JSON body
                // (log upload, MD events) also parses here into no useful field and stays in Body.
                var text = request.BodyText;
                if (text.Length > 0 && text[0] != '{' && text[0] != '[')
                {
                    ParseUrlEncoded(text, request.Fields);
                }
            }
            return request;
        }

        private static void ParseUrlEncoded(string text, Dictionary<string, string> fields)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            foreach (var pair in text.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                fields[Decode(key)] = Decode(value);
            }
        }

        private static string Decode(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        private static void ParseMultipartForm(Request request)
        {
            int at = request.ContentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
            {
                return;
            }
            string boundary = "--" + request.ContentType.Substring(at + 9).Trim('"');
            string body = Encoding.UTF8.GetString(request.Body);
            foreach (var part in body.Split(new[] { boundary }, StringSplitOptions.None))
            {
                int headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0)
                {
                    continue;
                }
                string headers = part.Substring(0, headerEnd);
                int nameAt = headers.IndexOf(" name=", StringComparison.Ordinal);
                if (nameAt < 0)
                {
                    continue;
                }
                string name = headers.Substring(nameAt + 6);
                int nameEnd = name.IndexOfAny(new[] { ';', '\r', '\n' });
                name = (nameEnd < 0 ? name : name.Substring(0, nameEnd)).Trim().Trim('"');
                string value = part.Substring(headerEnd + 4);
                if (value.EndsWith("\r\n"))
                {
                    value = value.Substring(0, value.Length - 2);
                }
                request.Fields[name] = value;
            }
        }

        private static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly JsonSerializerOptions Indented = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };

        /// <summary>
        /// JSON text with only the escapes JSON needs (a quote is \" rather than \u0022), as the
        /// client's JSON readers and its backslash-stripping A/B config reader expect.
        /// </summary>
        public static string JsonText(JsonNode node, bool indented = false)
        {
            return node.ToJsonString(indented ? Indented : Plain);
        }

        /// <summary>Parses JSON text, giving null when it is missing or not JSON.</summary>
        public static JsonNode ParseJson(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                return JsonNode.Parse(text);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>The key/value pairs of an object, copied so the object can be changed while they are walked.</summary>
        public static List<KeyValuePair<string, JsonNode>> Pairs(JsonObject obj)
        {
            return new List<KeyValuePair<string, JsonNode>>(obj);
        }
    }
}
