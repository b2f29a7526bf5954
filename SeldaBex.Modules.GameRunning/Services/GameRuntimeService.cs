/*
 * Tracks which store games are running and how many minutes each has been played. Every tracked
 * run goes through CalcRunTimeAsync, which adds the game to the shared immutable list, waits for
 * its process to exit, removes it, adds the elapsed minutes to the game's time file and raises
 * events. Store updates, and pings from an untracked game, start a scan that attaches already
 * running executables by process name.
 */
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary;
using LauncherCoreLibrary.Entities;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.GameNotifiesServer;
using LauncherCoreLibrary.Services.InternalTime;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SeldaBex.Modules.GameRunning.Services
{
    public class GameRuntimeService : IGameRuntimeService
    {
        /// <summary>
        /// Summed from the time files in the constructor only. Later runs change the files and
        /// raise RuntimeChanged but do not update this total.
        /// </summary>
        public double TotalRunTime { get; private set; }

        private readonly IStoreService _store;
        private readonly IInternalTimeService _internalTime;
        /// <summary>
        /// Changed on the runner's, the pings' and the exits' threads: each change makes a new list,
        /// so a reader on another thread walks one that stays as it is.
        /// </summary>
        private ImmutableList<GameV2> _runnedGames = ImmutableList<GameV2>.Empty;
        private readonly IGameNotifiesServer _gameNotifiesServer;

        public bool HasExecutedGame => _runnedGames.Count > 0;

        public string[] RunnedGamesTitles => _runnedGames.Select(x => x.Title).ToArray();

        public string[] RunnedGamesUnicNames => _runnedGames.Select(x => x.UnicName).ToArray();

        public GameV2[] RunnedGames => _runnedGames.ToArray();

        public event EventHandler<GameRunTimeChangedEventArgs> RuntimeChanged;
        public event Action<GameV2, Process> GameProcessRunned;
        public event Action<GameV2, Process> GameProcessExit;

        public GameRuntimeService(IStoreService store, IInternalTimeService internalTime, IGameNotifiesServer gameNotifiesServer)
        {
            _store = store;
            _internalTime = internalTime;
            _gameNotifiesServer = gameNotifiesServer;

            // A game without a readable time file adds 0.
            TotalRunTime = _store.Games.Sum(x => GetGameRunTime(x));

            store.Updated += Store_Updated;
            _gameNotifiesServer.GamePing += OnGamePing;
        }

        private void OnGamePing(GamePingEventArgs args)
        {
            // A ping from a game missing from the list means it is running untracked, so the whole
            // store is scanned.
            if(!_runnedGames.Any(x => x.UnicName == args.UnicName))
            {
                FindRunnedGames();
            }
        }

        private void Store_Updated(object sender, EventArgs e)
        {
            FindRunnedGames();
        }

        private void FindRunnedGames()
        {
            foreach(var game in _store.Games)
            {
                // Tracked games are skipped so one game is not counted twice; only the first
                // matching process is attached.
                if (!_runnedGames.Any(x => x.UnicName == game.UnicName))
                {
                    var processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension($"{Helper.GetGameContentFolder(game.UnicName)}/{game.Executable}"));
                    if (processes.Length > 0)
                    {
                        CalcRunTimeAsync(game, processes.First());
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored total in minutes; a missing, unparsable or unreadable file gives 0.
        /// </summary>
        public double GetGameRunTime(GameV2 game)
        {
            try
            {
                var filepath = Helper.GetGameTimeFile(game.UnicName);

                if (File.Exists(filepath) && double.TryParse(File.ReadAllText(filepath), out double time))
                {
                    return time;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error reading runtime file for {game}", game.UnicName);
            }

            return 0;
        }

        public async Task CalcRunTimeAsync(GameV2 game, Process proc)
        {
            try
            {
                GameProcessRunned?.Invoke(game, proc);
                var startTime = _internalTime.FixedNow;
                var waitTask = proc.WaitForExitAsync();
                // Added before the first await, so a caller that does not await already sees the
                // game listed.
                ImmutableInterlocked.Update(ref _runnedGames, list => list.Add(game));
                await waitTask;
                ImmutableInterlocked.Update(ref _runnedGames, list => list.Remove(game));

                // Uses the internal clock at start and at exit: a 90-second session adds 1.5 to
                // the stored minutes.
                var span = _internalTime.FixedNow - startTime;
                var runtime = GetGameRunTime(game);
                var filePath = Helper.GetGameTimeFile(game.UnicName);
                runtime += span.TotalMinutes;

                var dir = Path.GetDirectoryName(filePath);
                // Creates the folder so the first write for a game does not fail.
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                File.WriteAllText(filePath, runtime.ToString());

                // Carries the game's new total, not this session's length.
                RuntimeChanged?.Invoke(this, new GameRunTimeChangedEventArgs(game, runtime));
                GameProcessExit?.Invoke(game, proc);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error calculating or saving runtime for game {game}", game.UnicName);
                // Removing keeps a failed run from staying listed; removing a game that is not in
                // the list changes nothing.
                ImmutableInterlocked.Update(ref _runnedGames, list => list.Remove(game));
            }
        }

        public void ShutdownRunnedGames()
        {
            // Ends every process that has a tracked game's executable name, not only the processes
            // this service started. A copy is walked: each killed game's exit removes it from the list.
            foreach (var game in _runnedGames.ToArray())
            {
                // Processes are found by executable name, as in FindRunnedGames.
                foreach (var process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension($"{Helper.GetGameContentFolder(game.UnicName)}/{game.Executable}")))
                {
                    process.Kill();
                }
            }
        }
    }
}
