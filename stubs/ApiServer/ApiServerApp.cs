// Stand-in for the launcher's backend, which cannot be had here: the API at "/", content at "/content",
// answers in the shapes of ApiSeldaBex.Entities as Newtonsoft writes them. Usable in-process by tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ApiSeldaBex.Entities;
using ApiSeldaBex.Entities.Configs;
using ApiSeldaBex.Entities.KeyActivationResults.Abstractions;
using ApiSeldaBex.Entities.KeyActivationResults.Enums;
using ApiSeldaBex.Entities.Responses;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public sealed class ApiServerApp : IDisposable
    {
        public static string DefaultDataFolder => Path.Combine(typeof(ApiServerApp).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ProjectDir").Value, "data");

        private static readonly Regex Zipped = new(@"^Launcher/(Games/[^/]+/Builds/[^/]+/Game|Package/[^/]+/launcher)\.zip$");
        private readonly object _lock = new();
        private readonly Dictionary<string, int> _keys = new();
        private readonly Dictionary<string, GameInfo> _gameKeys = new();
        private readonly HashSet<string> _usedKeys = new(), _blocked = new();
        private readonly Dictionary<string, string> _tokens = new(); // token -> device id
        private readonly List<SessionData> _sessions = new();
        private int? _welcome;
        private string _lastDeviceId;
        private WebApplication _app;

        public string DataFolder { get; }
        public string BaseUrl { get; private set; }
        public string ApiBaseUri => BaseUrl;
        public string ContentBaseUri => BaseUrl + "/content";
        public int? LastLocalBalance { get; private set; }
        public DeviceInfo LastDeviceInfo { get; private set; }
        public IReadOnlyList<SessionData> UploadedSessions { get { lock (_lock) return _sessions.ToList(); } }
        public IReadOnlyList<string> Tokens { get { lock (_lock) return _tokens.Keys.ToList(); } }
        /// <summary>The phone user.json holds; the confirmation code is its last four digits.</summary>
        public string KnownPhone => (string)JObject.Parse(File.ReadAllText(DataPath("user.json")))["Phone"];

        private ApiServerApp(string dataFolder) => DataFolder = Path.GetFullPath(dataFolder);

        /// <summary>Starts serving at url ("http://127.0.0.1:0" picks a free port; BaseUrl tells which).</summary>
        public static ApiServerApp Start(string url, string dataFolder = null)
        {
            var server = new ApiServerApp(dataFolder ?? DefaultDataFolder);
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            server._app = builder.Build();
            server.Map(server._app);
            server._app.Start();
            server.BaseUrl = server._app.Urls.First().TrimEnd('/');
            return server;
        }

        public void RegisterKey(string key, int amount) { lock (_lock) _keys[key] = amount; }
        public void RegisterWelcomeKey(int amount) { lock (_lock) _welcome = amount; }
        public void RegisterGameKey(string key, int gameId, string name) { lock (_lock) _gameKeys[key] = new GameInfo { Id = gameId, Name = name }; }
        public void BlockDevice(string deviceUnicId) { lock (_lock) _blocked.Add(deviceUnicId); }
        /// <summary>Makes a token known, as if a sign-in from that device had issued it.</summary>
        public void AddToken(string token, string deviceUnicId = null) { lock (_lock) _tokens[token] = deviceUnicId; }

        public void WaitForShutdown() => _app.WaitForShutdown();
        public void Stop() { _app?.StopAsync().GetAwaiter().GetResult(); _app?.DisposeAsync().AsTask().GetAwaiter().GetResult(); _app = null; }
        public void Dispose() => Stop();

        private string DataPath(string name) => Path.Combine(DataFolder, name);
        private T Read<T>(string name) => JsonConvert.DeserializeObject<T>(File.ReadAllText(DataPath(name)));
        private static IResult Json(object o) => Results.Content(JsonConvert.SerializeObject(o), "application/json");
        private static int? Int(HttpRequest r, string name) => int.TryParse(r.Query[name], out var v) ? v : null;
        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        private void Map(WebApplication app)
        {
            app.MapGet("/time", () => Json(DateTime.Now));
            // /LaucnherInfo/{version}/{culture}; any version or culture (even an empty one) gets the same answer.
            app.MapGet("/LaucnherInfo/{**rest}", () => Json(Read<LauncherInfo>("launcher.json")));
            app.MapGet("/games", () => Json(Read<List<GameV2>>("games.json")));
            app.MapGet("/tarifs", () => Json(new TarifsResponse
            {
                Tarifs = Read<List<GameV2>>("games.json").Select(g => new TarifInfo { GameUnic = g.UnicName, CostPerHour = g.CostPerHour }).ToList()
            }));
            app.MapGet("/userinfo", () => Json(Read<UserInfoResponse>("user.json")));
            app.MapPost("/sessions/upload", async (HttpRequest r) =>
            {
                var list = JsonConvert.DeserializeObject<List<SessionData>>(await new StreamReader(r.Body).ReadToEndAsync()) ?? new();
                lock (_lock) { _sessions.AddRange(list); LastLocalBalance = Int(r, "localBalance"); }
                return Results.Ok();
            });

            // Billing: unpaid unless a test registered a key; each key works once.
            app.MapPost("/activations/welcome", () =>
            {
                lock (_lock)
                {
                    if (_welcome is not int amount) return Results.NotFound();
                    _welcome = null;
                    return Json(new KeyActivationBase { ResultType = KeyActivationResultType.Success, Amount = amount, Key = "welcome", Title = "Welcome" });
                }
            });
            app.MapPost("/activations/{key}", (string key, HttpRequest r) =>
            {
                lock (_lock)
                {
                    if (Int(r, "localBalance") is int b) LastLocalBalance = b;
                    var result = new KeyActivationBase { Key = key };
                    if (!_keys.TryGetValue(key, out var amount)) result.ResultType = KeyActivationResultType.KeyNotFound;
                    else if (!_usedKeys.Add(key)) result.ResultType = KeyActivationResultType.MaxActivationsReached;
                    else { result.ResultType = KeyActivationResultType.Success; result.Amount = amount; }
                    return Json(result);
                }
            });
            app.MapPost("/GamesActivations", (string key) =>
            {
                lock (_lock)
                {
                    if (key == null || !_gameKeys.TryGetValue(key, out var game))
                        return Json(new ActivateGameResponse().WithError(ActivateGameErrorTypes.NotFound, "Key not found"));
                    if (!_usedKeys.Add("game:" + key))
                        return Json(new ActivateGameResponse().WithError(ActivateGameErrorTypes.MaxActivationsReached, "Key already used"));
                    return Json(new ActivateGameResponse().WithSuccess(game));
                }
            });

            // Sign-in: always 200 with an AuthResponse body.
            app.MapGet("/auth/login", (string phone) =>
                Json(Digits(phone) == KnownPhone ? new AuthResponse() : new AuthResponse(AuthErrorType.UnknownPhone)));
            app.MapPost("/auth/device", async (HttpRequest r) =>
            {
                var info = JsonConvert.DeserializeObject<DeviceInfo>(await new StreamReader(r.Body).ReadToEndAsync()) ?? new DeviceInfo();
                lock (_lock)
                {
                    LastDeviceInfo = info;
                    _lastDeviceId = info.DeviceUnicId;
                    return Json(_blocked.Contains(info.DeviceUnicId ?? "") ? new AuthResponse(AuthErrorType.DeviceBlocked) : new AuthResponse());
                }
            });
            app.MapGet("/auth/confirm", (string phone, string code, HttpContext c) =>
            {
                var known = KnownPhone;
                if ((phone != null && Digits(phone) != known) || Digits(code) != known[^4..])
                    return Json(new AuthResponse(AuthErrorType.InvalideCode));
                var token = Guid.NewGuid().ToString("N");
                lock (_lock) _tokens[token] = _lastDeviceId;
                c.Response.Cookies.Append("j", token, new CookieOptions { Path = "/" });
                return Json(new AuthResponse());
            });
            app.MapGet("/auth/check", (HttpRequest r) =>
            {
                var token = r.Cookies["j"] ?? (string)r.Query["token"];
                lock (_lock)
                {
                    if (token == null || !_tokens.TryGetValue(token, out var device)) return Json(new AuthResponse(AuthErrorType.UnknownUser));
                    return Json(device != null && _blocked.Contains(device) ? new AuthResponse(AuthErrorType.DeviceBlocked) : new AuthResponse());
                }
            });
            app.MapPost("/device_exists.php", async (HttpRequest r) =>
            {
                var id = r.HasFormContentType ? (string)(await r.ReadFormAsync())["hardwareId"] : null;
                lock (_lock) return Json(new Dictionary<string, bool> { ["exists"] = !_blocked.Contains(id ?? "") });
            });

            // Content: files of data/content; a game's Game.zip and the launcher.zip are zipped from their folders.
            app.MapMethods("/content/{**path}", new[] { "GET", "HEAD" }, (string path) => Content(path ?? ""));
        }

        private IResult Content(string path)
        {
            var root = Path.GetFullPath(DataPath("content")) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(Path.Combine(root, path));
            if (!full.StartsWith(root)) return Results.NotFound();
            if (File.Exists(full)) return Results.File(full, "application/octet-stream", enableRangeProcessing: true);
            var folder = Path.GetDirectoryName(full);
            if (!Zipped.IsMatch(path) || !Directory.Exists(folder)) return Results.NotFound();
            var zip = new MemoryStream();
            ZipFile.CreateFromDirectory(folder, zip);
            return Results.File(zip.ToArray(), "application/zip", enableRangeProcessing: true);
        }
    }
}
