// Stand-in for the XSF game server's player protocols: authorisation, user, profile, items, progress, scores, ranking, gifts, time, purchase checks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Every XSF reply is HTTP 200 with a JSON body holding "rc" (0 = success, other = refusal the
    /// client reports as an error) and "msg". Requests are form posts; most carry their payload as a
    /// JSON string in the "event" field. The player is found by the "cookie: xsfsid=TOKEN" header the
    /// client sends back after authorisation, else by the "uid" field (the device id), else by
    /// "token" (the device id on anonymous sign-in).
    /// rc values: 1 missing field, 2 not authorised, 3 event is not JSON, 10 Facebook refused,
    /// 31 purchase not validated (the client's XsfResponseCode.InvalidValidating).
    /// </summary>
    public class XsfHandlers
    {
        public const int RcMissingField = 1;
        public const int RcNotAuthorized = 2;
        public const int RcBadEvent = 3;
        public const int RcNoFacebook = 10;
        public const int RcInvalidValidating = 31;

        public const string CookieName = "xsfsid";

        private readonly Server _server;

        public XsfHandlers(Server server)
        {
            _server = server;
        }

        private Store Store { get { return _server.Store; } }

        #region authorisation

        /// <summary>
        /// POST /authorize/mobile/anonymous
        /// request: form token=DEVICE_ID, infinario_user_id, analytics_user_id, platform (also
        ///   _anonymous=1 from the start-up call)
        /// answer: {"rc":0,"msg":"ok","uid":UID,"name":NAME,"token":SESSION} and the header
        ///   Set-Cookie: xsfsid=SESSION; Path=/  (the client keeps "xsfsid=SESSION" as its SID and
        ///   sends it back as the "cookie" header). The same device id always gets the same user and
        ///   session back.
        /// </summary>
        public Response AnonymousAuth(Request request)
        {
            var deviceId = request.Field("token");
            if (string.IsNullOrEmpty(deviceId))
            {
                return Response.Error(RcMissingField, "token (device id) is required");
            }

            var users = Store.Load("users.json");
            var devices = Store.Child(users, "devices");
            var all = Store.Child(users, "users");
            JsonObject user;
            if (devices[deviceId] != null)
            {
                user = (JsonObject)all[devices[deviceId].GetValue<string>()];
            }
            else
            {
                user = NewUser(users, null, "anonymous");
                user["device_id"] = deviceId;
                devices[deviceId] = user["uid"].GetValue<string>();
                Store.Save("users.json", users);
            }
            return SignedIn(user);
        }

        /// <summary>
        /// POST /register/mobile/facebook
        /// request: form token=FACEBOOK_TOKEN and the fields of the anonymous sign-in.
        /// answer: as the anonymous sign-in, for the player whose uid is the Facebook user id (made on
        ///   the first sign-in, "type":"facebook"): one player and one session per Facebook id. The
        ///   Facebook stand-in issues "USER_ID|RANDOM" tokens, whose user id is read here where the real
        ///   server asks Facebook; any other token gets {"rc":10} with no Set-Cookie, which the client's
        ///   auth parser reads as a failure.
        /// </summary>
        public Response FacebookAuth(Request request)
        {
            var facebookId = FacebookId(request.Field("token"));
            if (facebookId == null)
            {
                return Response.Error(RcNoFacebook, "facebook token not recognised");
            }

            var users = Store.Load("users.json");
            var user = Store.Child(users, "users")[facebookId] as JsonObject;
            if (user == null)
            {
                user = NewUser(users, facebookId, "facebook");
                Store.Save("users.json", users);
            }
            return SignedIn(user);
        }

        /// <summary>
        /// A new player in users (not saved yet): the next number names it ("Player N") and, without a
        /// uid, gives its uid "uN"; a new session token is kept for it.
        /// </summary>
        private static JsonObject NewUser(JsonObject users, string uid, string type)
        {
            int next = users["next"] == null ? 1 : users["next"].GetValue<int>();
            users["next"] = next + 1;
            uid = uid ?? "u" + next;
            var token = Guid.NewGuid().ToString("N");
            var user = new JsonObject
            {
                ["uid"] = uid,
                ["name"] = "Player " + next,
                ["token"] = token,
                ["type"] = type,
            };
            Store.Child(users, "users")[uid] = user;
            Store.Child(users, "sessions")[token] = uid;
            return user;
        }

        /// <summary>
        /// POST /check_fb_token (and /fb_token_update) — request: token=FACEBOOK_TOKEN.
        /// answer: {"rc":0,"message":FACEBOOK_TOKEN} (the token still holds) when it names a signed-in
        /// Facebook player; else {"rc":10} and no "message", so the client gets no token.
        /// </summary>
        public Response CheckFbToken(Request request)
        {
            var token = request.Field("token");
            var facebookId = FacebookId(token);
            if (facebookId == null || Store.Child(Store.Load("users.json"), "users")[facebookId] == null)
            {
                return Response.Error(RcNoFacebook, "facebook token not recognised");
            }
            return Response.Ok(new JsonObject { ["message"] = token });
        }

        /// <summary>The user id of a "USER_ID|RANDOM" token, or null.</summary>
        private static string FacebookId(string token)
        {
            int bar = string.IsNullOrEmpty(token) ? -1 : token.LastIndexOf('|');
            return bar > 0 && bar < token.Length - 1 ? token.Substring(0, bar) : null;
        }

        private static Response SignedIn(JsonObject user)
        {
            var response = Response.Ok(new JsonObject
            {
                ["uid"] = user["uid"].GetValue<string>(),
                ["name"] = user["name"].GetValue<string>(),
                ["token"] = user["token"].GetValue<string>(),
            });
            response.Headers["Set-Cookie"] = string.Format("{0}={1}; Path=/", CookieName, user["token"].GetValue<string>());
            return response;
        }

        /// <summary>The player who sent the request, or null.</summary>
        public JsonObject FindUser(Request request)
        {
            var users = Store.Load("users.json");
            var all = Store.Child(users, "users");
            string uid = null;

            var token = CookieValue(request.Cookie);
            var sessions = Store.Child(users, "sessions");
            if (!string.IsNullOrEmpty(token) && sessions[token] != null)
            {
                uid = sessions[token].GetValue<string>();
            }

            var devices = Store.Child(users, "devices");
            foreach (var field in new[] { request.Field("uid"), request.Field("token") })
            {
                if (uid != null || string.IsNullOrEmpty(field))
                {
                    continue;
                }
                if (devices[field] != null)
                {
                    uid = devices[field].GetValue<string>();
                }
                else if (all[field] != null)
                {
                    uid = field;
                }
            }
            return uid == null ? null : all[uid] as JsonObject;
        }

        private static string CookieValue(string header)
        {
            foreach (var part in header.Split(';', ','))
            {
                var pair = part.Trim();
                if (pair.StartsWith(CookieName + "=", StringComparison.Ordinal))
                {
                    return pair.Substring(CookieName.Length + 1);
                }
            }
            return null;
        }

        private static string Uid(JsonObject user)
        {
            return user["uid"].GetValue<string>();
        }

        /// <summary>The "event" field as a JSON object, or null.</summary>
        private static JsonObject Event(Request request)
        {
            return Server.ParseJson(request.Field("event")) as JsonObject;
        }

        #endregion

        #region user, profile, items, progress

        /// <summary>
        /// POST /user — request: uid/_anonymous/token fields and the cookie.
        /// answer: {"rc":0,"data":{"uid","name","device_id","type"}} (UserResponseModel reads "data").
        /// </summary>
        public Response User(Request request)
        {
            var user = FindUser(request);
            if (user == null)
            {
                return Response.Error(RcNotAuthorized, "not authorized");
            }
            var data = new JsonObject();
            foreach (var key in new[] { "uid", "name", "device_id", "type" })
            {
                data[key] = user[key] == null ? null : user[key].DeepClone();
            }
            return Response.Ok(new JsonObject { ["data"] = data });
        }

        /// <summary>
        /// POST /profile — request: event={"op_list":[{"key":K,"op":"$get|$set|$inc|$dec|$push|$remove","val":V}]}
        /// K may be a dotted path ("levels.0"). Scores are the profile keys "_points_LEVEL".
        /// answer: {"rc":0,"msg":"ok","op_list":[{"key":K,"op":OP,"result":VALUE_AFTER,"status":0,"msg":"ok"}]}
        /// ($get gives the kept value or null; an unknown op gives status 1). What is written is
        /// what is read back.
        /// </summary>
        public Response Profile(Request request)
        {
            return RunOps(request, "profiles");
        }

        /// <summary>
        /// POST /items — the profile items protocol: the same request and answer as /profile, kept
        /// apart from the profile in items/UID.json.
        /// </summary>
        public Response Items(Request request)
        {
            return RunOps(request, "items");
        }

        private Response RunOps(Request request, string folder)
        {
            var user = FindUser(request);
            if (user == null)
            {
                return Response.Error(RcNotAuthorized, "not authorized");
            }
            var ev = Event(request);
            var ops = ev == null ? null : ev["op_list"] as JsonArray;
            if (ops == null)
            {
                return Response.Error(RcBadEvent, "event must be JSON with an op_list array");
            }

            var file = string.Format("{0}/{1}.json", folder, Uid(user));
            var data = Store.Load(file);
            var results = new JsonArray();
            bool changed = false;
            foreach (var node in ops)
            {
                var op = node as JsonObject;
                if (op == null || op["key"] == null || op["op"] == null)
                {
                    continue;
                }
                var key = op["key"].ToString();
                var name = op["op"].ToString();
                var val = op["val"];
                var entry = new JsonObject { ["key"] = key, ["op"] = name, ["status"] = 0, ["msg"] = "ok" };
                switch (name)
                {
                    case "$get":
                        break;
                    case "$set":
                        SetPath(data, key, val == null ? null : val.DeepClone());
                        changed = true;
                        break;
                    case "$inc":
                    case "$dec":
                        var current = GetPath(data, key);
                        double amount = val == null ? 1 : Number(val);
                        double sum = (current == null ? 0 : Number(current)) + (name == "$inc" ? amount : -amount);
                        SetPath(data, key, sum == Math.Floor(sum) ? JsonValue.Create((long)sum) : JsonValue.Create(sum));
                        changed = true;
                        break;
                    case "$push":
                        var list = GetPath(data, key) as JsonArray;
                        if (list == null)
                        {
                            list = new JsonArray();
                            SetPath(data, key, list);
                        }
                        list.Add(val == null ? null : val.DeepClone());
                        changed = true;
                        break;
                    case "$remove":
                        var target = GetPath(data, key) as JsonArray;
                        if (val == null || target == null)
                        {
                            RemovePath(data, key);
                        }
                        else
                        {
                            var text = val.ToJsonString();
                            foreach (var item in target.Where(x => x != null && x.ToJsonString() == text).ToList())
                            {
                                target.Remove(item);
                            }
                        }
                        changed = true;
                        break;
                    default:
                        entry["status"] = 1;
                        entry["msg"] = "unknown op " + name;
                        break;
                }
                var result = GetPath(data, key);
                entry["result"] = result == null ? null : result.DeepClone();
                results.Add(entry);
            }
            if (changed)
            {
                Store.Save(file, data);
            }
            return Response.Ok(new JsonObject { ["op_list"] = results });
        }

        /// <summary>
        /// POST /progress — request: event={"check":{KEY:{"more":N}|{"less":N}}} comparing profile
        /// values (missing = 0).
        /// answer: {"rc":0,"answer":{"check":{KEY:true|false},"lives_timer":PROFILE_lives_timer_OR_0}}
        /// </summary>
        public Response Progress(Request request)
        {
            var user = FindUser(request);
            if (user == null)
            {
                return Response.Error(RcNotAuthorized, "not authorized");
            }
            var ev = Event(request);
            if (ev == null)
            {
                return Response.Error(RcBadEvent, "event is not JSON");
            }
            var profile = Store.Load(string.Format("profiles/{0}.json", Uid(user)));
            var checks = new JsonObject();
            var asked = ev["check"] as JsonObject;
            if (asked != null)
            {
                foreach (var pair in Server.Pairs(asked))
                {
                    var condition = pair.Value as JsonObject;
                    var value = GetPath(profile, pair.Key);
                    double have = value == null ? 0 : Number(value);
                    bool passed = condition != null
                                  && (condition["more"] == null || have > Number(condition["more"]))
                                  && (condition["less"] == null || have < Number(condition["less"]));
                    checks[pair.Key] = passed;
                }
            }
            var timer = profile["lives_timer"];
            return Response.Answer(new JsonObject
            {
                ["check"] = checks,
                ["lives_timer"] = timer == null ? JsonValue.Create(0) : timer.DeepClone(),
            });
        }

        #endregion

        #region scores and ranking

        /// <summary>
        /// POST /scores — request: event={"all"|"friends":{"_points_LEVEL":COUNT}} reads the table
        /// (there is no friend list here, so "friends" ranks every player); event={"set":{"_points_LEVEL":POINTS}}
        /// writes the player's score (the same value as the profile key).
        /// answer: {"rc":0,"answer":{"top":[{"uid","name","points"}],"my_place":N,"my_value":P}}
        /// ordered by points, highest first (ties by uid); my_place is the player's place, or one past
        /// the last when the player has no score.
        /// </summary>
        public Response Scores(Request request)
        {
            var user = FindUser(request);
            if (user == null)
            {
                return Response.Error(RcNotAuthorized, "not authorized");
            }
            var ev = Event(request);
            if (ev == null)
            {
                return Response.Error(RcBadEvent, "event is not JSON");
            }

            string key = null;
            int count = 10;
            var set = ev["set"] as JsonObject;
            if (set != null)
            {
                var file = string.Format("profiles/{0}.json", Uid(user));
                var profile = Store.Load(file);
                foreach (var pair in Server.Pairs(set))
                {
                    profile[pair.Key] = pair.Value == null ? null : pair.Value.DeepClone();
                    key = pair.Key;
                }
                Store.Save(file, profile);
            }
            foreach (var scope in new[] { "all", "friends" })
            {
                var read = ev[scope] as JsonObject;
                if (read != null)
                {
                    foreach (var pair in Server.Pairs(read))
                    {
                        key = pair.Key;
                        count = (int)Number(pair.Value);
                        break;
                    }
                }
            }
            if (key == null)
            {
                return Response.Error(RcBadEvent, "event names no _points_ key");
            }
            return Response.Answer(Table(key, count, Uid(user)));
        }

        /// <summary>
        /// POST /ranking — request: event={"levels":[LEVEL,...],"players":COUNT}
        /// answer: {"rc":0,"answer":{"levels":{LEVEL:{"top":[{"uid","name","points"}],"my_place":N,"my_value":P}}}}
        /// built as /scores builds its table for "_points_LEVEL".
        /// </summary>
        public Response Ranking(Request request)
        {
            var user = FindUser(request);
            if (user == null)
            {
                return Response.Error(RcNotAuthorized, "not authorized");
            }
            var ev = Event(request);
            var levels = ev == null ? null : ev["levels"] as JsonArray;
            if (levels == null)
            {
                return Response.Error(RcBadEvent, "event must be JSON with a levels array");
            }
            int count = ev["players"] == null ? 10 : (int)Number(ev["players"]);
            var tables = new JsonObject();
            foreach (var level in levels)
            {
                var id = level.ToString();
                tables[id] = Table("_points_" + id, count, Uid(user));
            }
            return Response.Answer(new JsonObject { ["levels"] = tables });
        }

        private JsonObject Table(string key, int count, string me)
        {
            var users = Store.Child(Store.Load("users.json"), "users");
            var rows = new List<Tuple<string, string, double>>();
            foreach (var pair in Server.Pairs(users))
            {
                var profile = Store.Load(string.Format("profiles/{0}.json", pair.Key));
                var points = GetPath(profile, key);
                if (points != null)
                {
                    var name = pair.Value["name"] == null ? pair.Key : pair.Value["name"].ToString();
                    rows.Add(Tuple.Create(pair.Key, name, Number(points)));
                }
            }
            rows = rows.OrderByDescending(r => r.Item3).ThenBy(r => r.Item1, StringComparer.Ordinal).ToList();

            var top = new JsonArray();
            foreach (var row in rows.Take(Math.Max(count, 0)))
            {
                top.Add(new JsonObject { ["uid"] = row.Item1, ["name"] = row.Item2, ["points"] = row.Item3 });
            }
            int place = rows.FindIndex(r => r.Item1 == me);
            return new JsonObject
            {
                ["top"] = top,
                ["my_place"] = place < 0 ? rows.Count + 1 : place + 1,
                ["my_value"] = place < 0 ? 0 : rows[place].Item3,
            };
        }

        #endregion

        #region gifts and invites

        /// <summary>
        /// POST /do — gifts between players.
        /// request: event={"begging":"check"} or event={"begging":{TYPE:{OP:[UID,...]|"all"}}} with
        ///   TYPE e.g. energy, paygates, randombeg, gatewayBeg and OP one of beg, modest_beg (ask
        ///   those players), donate (give to players who asked me, clearing their ask), grant (give),
        ///   ignore (drop their ask), clear_grants (take what they gave me), recall (withdraw my ask);
        ///   enum spellings such as "ClearGrants" are accepted too.
        /// answer: {"rc":0,"answer":STATE} with STATE =
        ///   {"begging":{"rc":0,"answer":{TYPE:{"they_asked_me":[{"uid","name"}],"granted_for_me":[{"uid","name"}],"timeout":0}},"statuses":{}},
        ///    "invited":{"rc":0,"answer":[{"uid","name"}]}}
        /// for the asking player.
        /// </summary>
        public Response Do(Request request)
        {
            var user = FindUser(request);
            if (user == null)
            {
                return Response.Error(RcNotAuthorized, "not authorized");
            }
            var ev = Event(request);
            if (ev == null || ev["begging"] == null)
            {
                return Response.Error(RcBadEvent, "event must be JSON with begging");
            }

            var gifts = Store.Load("gifts.json");
            var ops = ev["begging"] as JsonObject;
            if (ops != null)
            {
                foreach (var typePair in Server.Pairs(ops))
                {
                    var perType = typePair.Value as JsonObject;
                    if (perType == null)
                    {
                        continue;
                    }
                    foreach (var opPair in Server.Pairs(perType))
                    {
                        foreach (var target in Targets(opPair.Value, Uid(user)))
                        {
                            ApplyGift(gifts, user, typePair.Key, OpName(opPair.Key), target);
                        }
                    }
                }
                Store.Save("gifts.json", gifts);
            }
            return Response.Answer(GiftState(gifts, Uid(user)));
        }

        /// <summary>
        /// POST /invite — request: event={"invite":[{"uid":UID,"actions":{"ask":[{"type":TYPE,"count":1}]}}]}
        ///   (records me as inviting UID, and an "ask" action begs TYPE from UID) or
        ///   event={"clean":[UID,...]} (drops those invites to me).
        /// answer: {"rc":0,"answer":STATE}, the same STATE as /do.
        /// </summary>
        public Response Invite(Request request)
        {
            var user = FindUser(request);
            if (user == null)
            {
                return Response.Error(RcNotAuthorized, "not authorized");
            }
            var ev = Event(request);
            if (ev == null)
            {
                return Response.Error(RcBadEvent, "event is not JSON");
            }

            var me = Uid(user);
            var gifts = Store.Load("gifts.json");
            var invited = Store.Child(gifts, "invited");
            var invites = ev["invite"] as JsonArray;
            if (invites != null)
            {
                foreach (var node in invites)
                {
                    var entry = node as JsonObject;
                    var target = entry == null || entry["uid"] == null ? string.Empty : entry["uid"].ToString();
                    if (target.Length == 0 || target == me)
                    {
                        continue;
                    }
                    AddPerson(Store.ChildArray(invited, target), user);
                    var actions = entry["actions"] as JsonObject;
                    var asks = actions == null ? null : actions["ask"] as JsonArray;
                    if (asks != null)
                    {
                        foreach (var ask in asks.OfType<JsonObject>().Where(a => a["type"] != null))
                        {
                            ApplyGift(gifts, user, ask["type"].ToString(), "beg", target);
                        }
                    }
                }
            }
            var clean = ev["clean"] as JsonArray;
            if (clean != null)
            {
                RemovePeople(Store.ChildArray(invited, me), clean.Select(x => x == null ? string.Empty : x.ToString()));
            }
            Store.Save("gifts.json", gifts);
            return Response.Answer(GiftState(gifts, me));
        }

        private IEnumerable<string> Targets(JsonNode value, string me)
        {
            var list = value as JsonArray;
            if (list != null)
            {
                return list.Where(x => x != null).Select(x => x.ToString()).Where(x => x.Length > 0 && x != me).ToList();
            }
            if (value != null && value.ToString() == "all")
            {
                return Store.Child(Store.Load("users.json"), "users").Select(p => p.Key).Where(x => x != me).ToList();
            }
            return new string[0];
        }

        private static string OpName(string op)
        {
            var lower = op.ToLowerInvariant();
            if (lower == "modestbeg")
            {
                return "modest_beg";
            }
            return lower == "cleargrants" ? "clear_grants" : lower;
        }

        private void ApplyGift(JsonObject gifts, JsonObject user, string type, string op, string target)
        {
            var me = Uid(user);
            var begging = Store.Child(gifts, "begging");
            switch (op)
            {
                case "beg":
                case "modest_beg":
                    AddPerson(Box(begging, target, type, "they_asked_me"), user);
                    break;
                case "donate":
                    RemovePeople(Box(begging, me, type, "they_asked_me"), new[] { target });
                    AddPerson(Box(begging, target, type, "granted_for_me"), user);
                    break;
                case "grant":
                    AddPerson(Box(begging, target, type, "granted_for_me"), user);
                    break;
                case "ignore":
                    RemovePeople(Box(begging, me, type, "they_asked_me"), new[] { target });
                    break;
                case "clear_grants":
                    RemovePeople(Box(begging, me, type, "granted_for_me"), new[] { target });
                    break;
                case "recall":
                    RemovePeople(Box(begging, target, type, "they_asked_me"), new[] { me });
                    break;
                default:
                    Console.WriteLine("GameServer: unknown gift op {0}", op);
                    break;
            }
        }

        private static JsonArray Box(JsonObject begging, string uid, string type, string list)
        {
            return Store.ChildArray(Store.Child(Store.Child(begging, uid), type), list);
        }

        private static void AddPerson(JsonArray list, JsonObject user)
        {
            var uid = Uid(user);
            if (list.OfType<JsonObject>().Any(x => x["uid"] != null && x["uid"].ToString() == uid))
            {
                return;
            }
            list.Add(new JsonObject { ["uid"] = uid, ["name"] = user["name"].ToString() });
        }

        private static void RemovePeople(JsonArray list, IEnumerable<string> uids)
        {
            var set = new HashSet<string>(uids);
            foreach (var item in list.OfType<JsonObject>().Where(x => x["uid"] != null && set.Contains(x["uid"].ToString())).ToList())
            {
                list.Remove(item);
            }
        }

        private static JsonObject GiftState(JsonObject gifts, string me)
        {
            var answer = new JsonObject();
            var mine = Store.Child(Store.Child(gifts, "begging"), me);
            foreach (var pair in Server.Pairs(mine))
            {
                var box = pair.Value as JsonObject;
                if (box == null)
                {
                    continue;
                }
                answer[pair.Key] = new JsonObject
                {
                    ["they_asked_me"] = box["they_asked_me"] == null ? new JsonArray() : box["they_asked_me"].DeepClone(),
                    ["granted_for_me"] = box["granted_for_me"] == null ? new JsonArray() : box["granted_for_me"].DeepClone(),
                    ["timeout"] = 0,
                };
            }
            var invited = Store.Child(gifts, "invited")[me];
            return new JsonObject
            {
                ["begging"] = new JsonObject { ["rc"] = 0, ["answer"] = answer, ["statuses"] = new JsonObject() },
                ["invited"] = new JsonObject { ["rc"] = 0, ["answer"] = invited == null ? new JsonArray() : invited.DeepClone() },
            };
        }

        #endregion

        #region time and purchases

        /// <summary>
        /// POST /time — request: event={} (no fields needed).
        /// answer: {"rc":0,"answer":{"server_time":UNIX_SECONDS}} from this machine's clock, with
        /// milliseconds as the fraction.
        /// </summary>
        public Response Time(Request request)
        {
            double seconds = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
            return Response.Answer(new JsonObject { ["server_time"] = seconds });
        }

        /// <summary>
        /// POST /purchval — request: event={"bbirdsv":{"platform","signature","receipt","device_id"}}
        /// (what the store gave the client; also accepted as the raw body). Always refused:
        /// {"rc":31,"msg":"purchase not validated"} with no transaction_id. What was sent is kept in
        /// purchval/ and counted.
        /// </summary>
        public Response PurchVal(Request request)
        {
            var sent = request.Field("event") ?? request.BodyText;
            Store.Keep("purchval", ".txt", sent);
            Store.Count("purchval", "refused");
            return Response.Error(RcInvalidValidating, "purchase not validated");
        }

        /// <summary>
        /// GET or POST /payable?device_id=DEVICE — answer: {"rc":0,"products_counts":{}}: no purchase
        /// is ever validated here, so no product has been paid for.
        /// </summary>
        public Response Payable(Request request)
        {
            return Response.Ok(new JsonObject { ["products_counts"] = new JsonObject() });
        }

        #endregion

        #region JSON paths

        private static string[] Split(string key)
        {
            return key.Split('.');
        }

        public static JsonNode GetPath(JsonObject root, string key)
        {
            JsonNode node = root;
            foreach (var part in Split(key))
            {
                node = Step(node, part);
                if (node == null)
                {
                    return null;
                }
            }
            return node;
        }

        private static JsonNode Step(JsonNode node, string part)
        {
            var obj = node as JsonObject;
            if (obj != null)
            {
                return obj[part];
            }
            var array = node as JsonArray;
            int index;
            if (array != null && int.TryParse(part, out index) && index >= 0 && index < array.Count)
            {
                return array[index];
            }
            return null;
        }

        private static void SetPath(JsonObject root, string key, JsonNode value)
        {
            var parts = Split(key);
            JsonNode node = root;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                var next = Step(node, parts[i]);
                if (!(next is JsonObject) && !(next is JsonArray))
                {
                    next = new JsonObject();
                    Put(node, parts[i], next);
                }
                node = next;
            }
            Put(node, parts[parts.Length - 1], value);
        }

        private static void Put(JsonNode node, string part, JsonNode value)
        {
            var array = node as JsonArray;
            int index;
            if (array != null && int.TryParse(part, out index) && index >= 0 && index <= array.Count)
            {
                if (index == array.Count)
                {
                    array.Add(value);
                }
                else
                {
                    array[index] = value;
                }
                return;
            }
            var obj = node as JsonObject;
            if (obj != null)
            {
                obj[part] = value;
            }
        }

        private static void RemovePath(JsonObject root, string key)
        {
            var parts = Split(key);
            var parent = parts.Length == 1 ? root : GetPath(root, string.Join(".", parts.Take(parts.Length - 1)));
            var obj = parent as JsonObject;
            if (obj != null)
            {
                obj.Remove(parts[parts.Length - 1]);
            }
        }

        public static double Number(JsonNode node)
        {
            double value;
            var text = node.ToString().Trim('"');
            return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        #endregion
    }
}
