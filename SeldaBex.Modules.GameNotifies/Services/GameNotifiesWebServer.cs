/*
 * Runs a local HTTP listener that answers game pings at GET /ping, and lets the launcher queue one
 * reply to hand back on a later ping. Each ping must carry unicName and hasActive; when both
 * checkSum and ts are present, the checksum is decrypted and compared, and the reply is encrypted
 * with ts appended. GamePing subscribers may forbid the game, and each rejected request raises
 * GameSendInvalideRequest before an error status is written. The queued pong is shared between
 * SetNextPong callers and request threads under a lock. Stop uses the server that Start builds.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary.Entities;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.GameNotifiesServer;
using Newtonsoft.Json;
using Serilog;
using WatsonWebserver;
using WatsonWebserver.Core;
using WatsonWebserver.Extensions.HostBuilderExtension;

namespace SeldaBex.Modules.GameNotifies.Services
{
    internal class GameNotifiesWebServer : IGameNotifiesServer
    {
        /// <summary>
        /// The same key decrypts incoming checksums and encrypts outgoing pongs.
        /// </summary>
        private const string CHECKSUM_ENCRYPT_KEY = "<CHECKSUM_ENCRYPT_KEY>";

        public event Action<GameInvalideRequestEventArgs> GameSendInvalideRequest;
        public event Action<GamePingEventArgs> GamePing;

        private Webserver _server;
        /// <summary>
        /// When non-null, the queued pong is held back until a ping arrives whose unicName matches
        /// this game's.
        /// </summary>
        private GameV2 _nextPongGame;
        private PongResponse _nextPong;
        private readonly IEncriptionService _encryptionService;

        /// <summary>
        /// Set when a pong is queued and cleared when a ping takes it, so each queued pong is sent
        /// at most once.
        /// </summary>
        private bool _hasPong;
        /// <summary>
        /// Pings come on the server's threads while the launcher sets the next pong: the pong is set,
        /// and checked and taken, under this lock.
        /// </summary>
        private readonly object _pongLock = new object();

        public GameNotifiesWebServer(IEncriptionService encryptionService)
        {
            _encryptionService = encryptionService;
        }

        public void Start()
        {
            _server = ConfigureServer();
            _server.Start();
            Log.Information("Game notifies server started");
        }

        public void Stop()
        {
            _server.Stop();
            Log.Information("Game notifies server stopped");
        }

        public void SetNextPong(GameV2 game, PongResponse pong)
        {
            lock (_pongLock)
            {
                _nextPongGame = game;
                _nextPong = pong;
                _hasPong = true;
            }
            Log.Information("Next pong setted. Pong: {pongCommand}", pong.ServerCommand);
        }

        public void SetNextPong(PongResponse pong)
        {
            lock (_pongLock)
            {
                // With no game set, the pong goes to whichever game pings next.
                _nextPongGame = null;
                _nextPong = pong;
                _hasPong = true;
            }
            Log.Information("Next pong setted. Pong: {pong}", pong);
        }

        /// <summary>
        /// Binds only to the loopback address with SSL off, and any request other than GET /ping
        /// falls through to DefaultRoute.
        /// </summary>
        private Webserver ConfigureServer() => new HostBuilder("127.0.0.1", 3253, false, DefaultRoute)
                .MapStaticRoute(HttpMethod.GET, "/ping", GetPingRoute, false)
                .Build();

        private async Task DefaultRoute(HttpContextBase ctx)
            => await ctx.Response.Send("Ok!");

        private async Task GetPingRoute(HttpContextBase ctx)
        {
            try
            {
                var unicName = await TryGetQueryParamAsync(ctx, "unicName", descr: "The request must contain unicName");
                // A null result means a 400 has already been written, so the handler just exits.
                if (unicName == null) return;
                var hasActive = await TryGetQueryParamAsync(ctx, "hasActive", descr: "The request must contain hasActive");
                if (hasActive == null) return;

                string checkSum = ctx.Request.RetrieveQueryValue("checkSum");
                string timestamp = ctx.Request.RetrieveQueryValue("ts");
                // If only one of checkSum and ts is sent, the request is handled as the old
                // protocol, with no checksum check and a plain reply.
                bool isNewVersion = !string.IsNullOrEmpty(checkSum) && !string.IsNullOrEmpty(timestamp);
                if (isNewVersion)
                {
                    if (!await ValidateCheckSum(ctx, checkSum, unicName, hasActive, timestamp)) return;
                }

                // hasActive counts as true only for the exact text "True"; "true" or any other
                // value gives false.
                var pingArgs = new GamePingEventArgs(unicName, hasActive == "True");
                GamePing?.Invoke(pingArgs);
                if (pingArgs.IsForbidden)
                {
                    await OnRequestError(ctx, "Game is not allowed", HttpStatusCode.Forbidden);
                    return;
                }

                var response = "Pong";
                // A pong named for a game waits for that game's ping.
                lock (_pongLock)
                {
                    // For example, a pong queued for game A stays queued when B pings (B gets
                    // plain "Pong"), and A receives it on its next ping.
                    if (_hasPong && (_nextPongGame == null || _nextPongGame.UnicName == unicName))
                    {
                        _hasPong = false;
                        response = JsonConvert.SerializeObject(_nextPong);
                    }
                }

                if (isNewVersion)
                {
                    // Appending this request's ts ties the reply to it; with ts=42 and no queued
                    // pong, the text encrypted is "Pong|42".
                    var encryptPong = _encryptionService.Encrypt(response + "|" + timestamp, CHECKSUM_ENCRYPT_KEY);
                    await ResponseOk(ctx, encryptPong);
                }
                else
                    await ResponseOk(ctx, response);
            }
            catch (Exception ex)
            {
                // The client gets status 500 with its name as the body; the exception text reaches
                // only the invalid-request event and the log.
                await OnRequestError(ctx, $"Internal exception. {ex.Message} {ex}", HttpStatusCode.InternalServerError);
                Log.Error("Unknown error on process game request. {ctx} {ex}", ctx, ex);
            }
        }

        private static async Task ResponseOk(HttpContextBase ctx, string customMessange = null)
            => await ctx.Response.Send(customMessange ?? "Ok");

        private static async Task ResponseWithError(HttpContextBase ctx, HttpStatusCode statusCode, string customErrorMessange = null)
        {
            ctx.Response.StatusCode = (int)statusCode;
            await ctx.Response.Send(customErrorMessange ?? statusCode.ToString());
        }

        private async Task<bool> ValidateCheckSum(HttpContextBase ctx, string checkSum, string unicName, string hasActive, string timestamp)
        {
            try
            {
                var decryptCheckSum = _encryptionService.Decrypt(checkSum, CHECKSUM_ENCRYPT_KEY);
                // The decrypted text must equal unicName|hasActive|ts exactly, e.g.
                // "gameA|True|42"; any difference, including letter case, rejects the request.
                var currentCheckSum = unicName + "|" + hasActive + "|" + timestamp;
                if (decryptCheckSum != currentCheckSum)
                {
                    await OnRequestError(ctx, "Request has invalide checksum", HttpStatusCode.BadRequest);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // A checksum that cannot be decrypted is treated like a mismatch: a 400 is written
                // and false is returned.
                Log.Error(ex, "Checksum decryption failed");
                await OnRequestError(ctx, "Checksum decryption failed", HttpStatusCode.BadRequest);
                return false;
            }
        }

        private async Task<string> TryGetQueryParamAsync(HttpContextBase ctx, string key, string descr)
        {
            // Only the key's presence is checked, so an empty value passes this check.
            if (!ctx.Request.QuerystringExists(key))
            {
                await OnRequestError(ctx, descr, HttpStatusCode.BadRequest);
                Log.Warning("No query param. {descr}", descr);
                return null;
            }

            return ctx.Request.RetrieveQueryValue(key);
        }

        private async Task OnRequestError(HttpContextBase ctx, string errorDescription, HttpStatusCode statusCode = HttpStatusCode.BadRequest)
        {
            // Subscribers get the description plus method, URL, query and body text, while the
            // client receives only the status code name, such as "BadRequest", because no message
            // is passed on.
            GameSendInvalideRequest?.Invoke(new GameInvalideRequestEventArgs(errorDescription + ' ' + ctx.Request.Method + ' ' + ctx.Request.Url + ' ' + ctx.Request.Query + ' ' + ctx.Request.DataAsString));
            await ResponseWithError(ctx, statusCode, null);
        }
    }
}
