/*
 * Keeps one row in the sessions database for each game being played. A session opens when the
 * runtime service reports a game process, or when a store game pings without a tracked process. It
 * closes on process exit or after its pings stop for 30 seconds. The constructor first closes rows
 * left open for games no longer running, then opens rows for running ones. The ping handler and a
 * background loop share the last-ping map, and every close saves and wakes the uploader.
 */
using ApiSeldaBex.Entities;
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary.Attributes;
using LauncherCoreLibrary.Entities;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.GameNotifiesServer;
using LauncherCoreLibrary.Services.InternalTime;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Policy;
using System.Threading.Tasks;

namespace SeldaBex.Modules.GameTariffication.Services
{
    public class SessionsManager
    {
        private readonly SessionsDatabase _sessionsDatabase;
        private readonly IStoreService _storeService;
        private readonly IInternalTimeService _time;
        private readonly IGameRuntimeService _gameRuntimeService;
        private readonly IGameNotifiesServer _gameNotifiesServer;
        private readonly UploadSessionsService _uploadSessionsService;

        /// <summary>
        /// This is the game whose pings last started a session. Repeat pings from it skip the
        /// database check, and the closing loop clears it when they time out.
        /// </summary>
        private GameV2 _lastPingGame;

        /// <summary>
        /// A game known only by its pings has quit once they stop for this long.
        /// </summary>
        private static readonly TimeSpan PingSessionTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Holds the time of the last ping per unic name. The ping handler writes it, and the
        /// closing loop reads and empties it on another thread.
        /// </summary>
        private readonly ConcurrentDictionary<string, DateTime> _lastPings = new ConcurrentDictionary<string, DateTime>();

        [InjectionConstructor]
        public SessionsManager(SessionsDatabase sessionsDatabase,
            IStoreService storeService,
            IGameRuntimeService gameRuntimeService,
            IInternalTimeService internalTimeService,
            IGameNotifiesServer gameNotifiesServer,
            UploadSessionsService uploadSessionsService)
        {
            _sessionsDatabase = sessionsDatabase;
            _storeService = storeService;
            _time = internalTimeService;
            _gameRuntimeService = gameRuntimeService;
            _gameNotifiesServer = gameNotifiesServer;
            _uploadSessionsService = uploadSessionsService;

            CloseOldsAndStartNews(_gameRuntimeService);
            _gameRuntimeService.GameProcessRunned += (g, p) => StartNewSession(g.UnicName, g.Title);
            _gameRuntimeService.GameProcessExit += (g, p) => CloseSession(g.UnicName);
            _gameNotifiesServer.GamePing += OnGamePing;
            Task.Run(ClosingPingSessions);
        }

        private void CloseOldsAndStartNews(IGameRuntimeService gameRuntimeService)
        {
            // The query is materialized first, so it has finished before CloseSession changes and
            // saves rows.
            foreach (var activeSession in _sessionsDatabase.Sessions.Where(x => !x.IsClosed).ToList())
                if (!gameRuntimeService.RunnedGamesUnicNames.Any(x => x == activeSession.GameUnicName))
                    CloseSession(activeSession);
            // A game that is still running keeps the open session it had, since StartNewSession
            // skips games that already have one.
            foreach (var game in gameRuntimeService.RunnedGames)
                StartNewSession(game.UnicName, game.Title);
        }

        private void OnGamePing(GamePingEventArgs args)
        {
            var game = _storeService.Games.FirstOrDefault(x => x.UnicName == args.UnicName);
            if (game == null)
            {
                // Pings from names the store does not list are refused through the event
                // arguments.
                args.IsForbidden = true;
                return;
            }

            // Games with a tracked process are handled by the process events, so their pings are
            // not timed.
            if (_gameRuntimeService.RunnedGames.Any(x => x == game))
                return;

            _lastPings[game.UnicName] = _time.FixedNow;
            if (_lastPingGame != game)
            {
                StartNewSession(args.UnicName, game.Title);
                _lastPingGame = game;
            }
        }

        /// <summary>
        /// Closes the session of each game whose pings have stopped, unless the runtime service
        /// tracks its process: that one is closed when the process exits.
        /// </summary>
        private void ClosingPingSessions()
        {
            while (true)
            {
                Task.Delay(1000).Wait();
                try
                {
                    // The test is strict, so a ping 31 seconds old times out and one 30 seconds
                    // old does not. The list is a snapshot, so entries can be removed while
                    // looping.
                    foreach (var ping in _lastPings.Where(x => _time.FixedNow - x.Value > PingSessionTimeout).ToList())
                    {
                        // CloseSession by name needs an open session, so a game whose row was
                        // already closed is only forgotten.
                        if (!_gameRuntimeService.RunnedGamesUnicNames.Contains(ping.Key)
                            && _sessionsDatabase.Sessions.Any(x => x.IsClosed == false && x.GameUnicName == ping.Key))
                            CloseSession(ping.Key);
                        // Forgotten last, so a ping that comes meanwhile starts a new session.
                        _lastPings.TryRemove(ping.Key, out _);
                        if (_lastPingGame?.UnicName == ping.Key)
                            _lastPingGame = null;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Closing the sessions of games that stopped pinging failed.");
                }
            }
        }

        private void StartNewSession(string gameUnicName, string gameTitle)
        {
            // A game can have at most one open session, so a second start for it does nothing.
            if (_sessionsDatabase.Sessions.Any(x => x.IsClosed == false && x.GameUnicName == gameUnicName))
                return;

            // A null LastPaydedTime tells the payment service that no charge has been made yet.
            var session = new SessionData()
            {
                StartedOn = _time.FixedNow.Ticks,
                GameUnicName = gameUnicName,
                GameTitle = gameTitle,
                LastPaydedTime = null
            };
            _sessionsDatabase.Sessions.Add(session);
            _sessionsDatabase.SaveChanges();
        }

        private void CloseSession(string gameUnicName)
        {
            // First throws InvalidOperationException when the game has no open session.
            var session = _sessionsDatabase.Sessions.Where(x => x.IsClosed == false).First(x => x.GameUnicName == gameUnicName);
            CloseSession(session);
        }
        private void CloseSession(SessionData session)
        {
            session.IsClosed = true;
            session.ClosedOn = _time.FixedNow.Ticks;
            _sessionsDatabase.SaveChanges();
            // Wakes the uploader so the closed session is sent without waiting out its five-minute
            // pause.
            _uploadSessionsService.RequestUpload();
        }

    }
}
