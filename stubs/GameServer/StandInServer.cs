// Stands in for the game's HTTP server: one listener on 127.0.0.1 that answers every path the game
// calls by the path alone (whatever host the game names), with the game's envelope
// {"code":200,"message":"...","data":...}. State lives in memory per player (Player.cs).
// Settings: GAME_SERVER_PORT (default a free port), GAME_SERVER_ISCHECK (review mode, default 0),
// GAME_SERVER_VERSION (newest client version, default 1.0.20: no update offered; a newer build
// number offers an optional update, a newer major or minor number a forced one),
// GAME_DATA_PATH (the Assets folder; default: found upward like the game does), GAME_SERVER_STATE
// (a file that keeps the players across runs, so a second start finds the same player; default none).
// SMS codes: sms/index makes a random 4-digit code, prints it on the console ("[server] SMS code
// for <phone>: <code>") and hands it to the client as `salt`, as the client compares against it.
// Refusals answer code 400 (missing or bad field), 401 (unknown uid) or 403 (a game rule), with a message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed partial class StandInServer
    {
        private const string ClientVersion = "1.0.20";
        private static readonly JsonSerializerOptions _json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly Dictionary<string, Func<Call, JsonNode>> _routes;
        private readonly Random _random = new Random();

        public string BaseUrl { get; }
        /// <summary>Review mode as user/version reports it (1 hides cash, invite, bonus and video features).</summary>
        public int IsCheck { get; set; }
        /// <summary>The newest client version; newer than 1.0.20 offers an update.</summary>
        public string NewestVersion { get; set; }
        /// <summary>The Assets folder the tables are read from.</summary>
        public string DataPath { get; }
        /// <summary>Every line the server logs (SMS codes, refusals); printed on the console unless replaced.</summary>
        public Action<string> Log { get; set; } = line => Console.WriteLine("[server] " + line);

        private StandInServer(int port, int isCheck, string version, string dataPath)
        {
            IsCheck = isCheck;
            NewestVersion = version;
            DataPath = dataPath;
            BaseUrl = "http://127.0.0.1:" + port;
            _routes = Routes();
            _listener.Prefixes.Add(BaseUrl + "/");
        }

        /// <summary>Starts the server; arguments left null come from the settings (environment variables).</summary>
        public static StandInServer Start(int? port = null, int? isCheck = null, string version = null, string dataPath = null, string stateFile = null)
        {
            int p = port ?? (int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out var ep) ? ep : FreePort());
            int c = isCheck ?? (int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_ISCHECK"), out var ec) ? ec : 0);
            string v = version ?? Environment.GetEnvironmentVariable("GAME_SERVER_VERSION");
            var server = new StandInServer(p, c, string.IsNullOrEmpty(v) ? ClientVersion : v, dataPath ?? FindAssets());
            server.Load(stateFile ?? Environment.GetEnvironmentVariable("GAME_SERVER_STATE"));
            if (server.ConfigFiles().Length == 0)
            {
                server.Log("no config files under " + server.ConfigDir + " (set GAME_DATA_PATH)");
            }
            server._listener.Start();
            Task.Run(server.Serve);
            return server;
        }

        public void Stop()
        {
            _listener.Close();
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static string FindAssets()
        {
            string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            if (!string.IsNullOrEmpty(env))
            {
                return env;
            }
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string assets = Path.Combine(dir.FullName, "Assets");
                    if (Directory.Exists(Path.Combine(assets, "BundleResources")))
                    {
                        return assets;
                    }
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                var form = ReadForm(ctx.Request);
                byte[] body;
                string type = "application/json; charset=utf-8";
                int status = 200;
                lock (_lock)
                {
                    if (path.StartsWith("/api/") && _routes.TryGetValue(path.Substring(5), out var route))
                    {
                        body = Encoding.UTF8.GetBytes(Answer(route, new Call(this, form)));
                    }
                    else
                    {
                        body = ServeFile(path, form, ref type, ref status);
                    }
                }
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Log("error on " + ctx.Request.Url + ": " + e);
                ctx.Response.StatusCode = 500;
            }
            finally
            {
                ctx.Response.Close();
            }
        }

        private string Answer(Func<Call, JsonNode> route, Call call)
        {
            var reply = new JsonObject { ["code"] = 200, ["message"] = "success", ["data"] = null };
            try
            {
                reply["data"] = route(call);
                if (call.Player != null)
                {
                    call.Player.LastSeen = Now;
                }
                Save();
                if (call.Message != null)
                {
                    reply["message"] = call.Message;
                }
            }
            catch (Refusal r)
            {
                reply["code"] = r.Code;
                reply["message"] = r.Message;
                Log("refused " + r.Code + ": " + r.Message);
            }
            return reply.ToJsonString(_json);
        }

        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            var form = new Dictionary<string, string>();
            string query = request.Url.Query.TrimStart('?');
            string body = "";
            if (request.HasEntityBody)
            {
                using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
                body = reader.ReadToEnd();
            }
            foreach (string part in (query + "&" + body).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                string key = Unescape(eq < 0 ? part : part.Substring(0, eq));
                form[key] = eq < 0 ? "" : Unescape(part.Substring(eq + 1));
            }
            return form;
        }

        private static string Unescape(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        /// <summary>A refused request: the game shows the message as a tip.</summary>
        private sealed class Refusal : Exception
        {
            public int Code { get; }

            public Refusal(int code, string message) : base(message)
            {
                Code = code;
            }
        }

        /// <summary>One API request: its form fields and the player it names.</summary>
        private sealed class Call
        {
            private readonly StandInServer _server;
            public Dictionary<string, string> Form { get; }
            public string Message { get; set; }
            public Player Player { get; set; }

            public Call(StandInServer server, Dictionary<string, string> form)
            {
                _server = server;
                Form = form;
            }

            public string Opt(string key)
            {
                return Form.TryGetValue(key, out var v) ? v : "";
            }

            public string Str(string key)
            {
                string v = Opt(key);
                if (v.Length == 0)
                {
                    throw new Refusal(400, "缺少参数：" + key);
                }
                return v;
            }

            public int Int(string key)
            {
                if (!int.TryParse(Str(key), out int v))
                {
                    throw new Refusal(400, "参数错误：" + key);
                }
                return v;
            }

            /// <summary>The player named by `uid`; an unknown uid is refused.</summary>
            public Player P
            {
                get
                {
                    if (Player == null)
                    {
                        Player = _server.Find(Str("uid")) ?? throw new Refusal(401, "用户不存在，请重新登录");
                        _server.Today(Player);
                    }
                    return Player;
                }
            }
        }
    }
}
