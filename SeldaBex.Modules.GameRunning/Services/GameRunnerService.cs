/*
 * Checks whether a chosen game may start, and starts it. The public call enforces a 3-second
 * cooldown, then the private overload checks in order for a paid game with no balance, a paid game
 * below the low-balance threshold, and games already running. A failed check shows a dialog and
 * returns false, and its callback may retry with that check skipped. When all checks pass, RunGame
 * starts the executable unless a process of that name exists, then hands it to the runtime
 * service, which tracks it until exit.
 */
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary;
using LauncherCoreLibrary.Extensions;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.InternalTime;
using LauncherCoreLibrary.Services.Tarification;
using LauncherCoreLibrary.Services.Wallet;
using Prism.Services.Dialogs;
using Serilog;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SeldaBex.Modules.GameRunning.Services
{
    public class GameRunnerService: IGameRunnerService
    {
        private readonly IGameRunSettings _settings;
        private readonly IDeviceInfoService _deviceInfoService;
        private readonly IGameRuntimeService _gameRuntimeService;
        private IDialogService _dialogService;
        private readonly ILanguagesService _languagesService;
        private readonly IWalletService _walletService;
        private readonly IInternalTimeService _internalTime;
        private readonly ITarifsService _tarifsService;
        private int _cooldown = 3000;
        /// <summary>
        /// Starts at construction time, so requests in the first 3 seconds are refused.
        /// </summary>
        private DateTime _lastRun = DateTime.Now;

        public GameRunnerService(IGameRunSettings settings, IDialogService dialogService, IDeviceInfoService deviceInfoService, IGameRuntimeService gameRuntimeService, ILanguagesService languagesService, IWalletService walletService, IInternalTimeService internalTime, ITarifsService tarifsService)
        {
            _settings = settings;
            _deviceInfoService = deviceInfoService;
            _gameRuntimeService = gameRuntimeService;
            _dialogService = dialogService;
            _languagesService = languagesService;
            _walletService = walletService;
            _internalTime = internalTime;
            _tarifsService = tarifsService;
        }

        public bool TryRunGame(GameV2 game)
        {
            Log.Debug($"Runner: Game ({game.UnicName}) running...");

            // A refused call leaves _lastRun unchanged: after an accepted call at time t, every
            // call before t + 3000 ms returns false.
            if (_lastRun.AddMilliseconds(_cooldown) > _internalTime.FixedNow)
            {
                return false;
            }
            _lastRun = _internalTime.FixedNow;

            return TryRunGame(game, false, false);
        }

        private bool TryRunGame(GameV2 game, bool skipLowBalance, bool skipShutdownExist)
        {
            try
            {

                // A tariff of 0 means the game is free and skips both balance checks. An empty
                // balance blocks even retries that skip the low-balance check.
                if (_tarifsService.GetTariff(game.UnicName) != 0 &&  _walletService.Balance <= 0)
                {
                    _dialogService.ShowRequiredPaymentDialog(game.Title, result =>
                    {
                        RequiredPaymentDialogCallback(result, game);
                    });
                    return false;
                }

                // Reached with a balance above 0 but below LowBalanceValue. skipLowBalance is true
                // only after the user chose No in this dialog.
                if (!skipLowBalance && _tarifsService.GetTariff(game.UnicName) != 0 &&  _walletService.Balance < _walletService.LowBalanceValue)
                {
                    _dialogService.ShowLowBalanceDialog((int)_walletService.Balance, result =>
                    {
                        LowBalanceDialogCallback(result, game);
                    });
                    return false;
                }

                if (!skipShutdownExist && _gameRuntimeService.HasExecutedGame)
                {
                    // Launching GAMEMASTER while GAMEMASTER is first in the running list goes
                    // straight on; any other case asks to close the running games. Only the first
                    // entry is compared.
                    if (!(_gameRuntimeService.RunnedGamesUnicNames[0] == "GAMEMASTER" && game.UnicName == "GAMEMASTER"))
                    {
                        _dialogService.ShowClosePreviewsGameDialog(_gameRuntimeService.RunnedGamesTitles, result =>
                        {
                            ClosePreviewsGameDialogCallback(result, game);
                        });
                        return false;
                    }
                }

                return RunGame(game);

            }
            catch(Exception ex)
            {
                Log.Error(ex, $"Runner: Game ({game.UnicName}) running failed.");
                return false;
            }
        }

        private void ClosePreviewsGameDialogCallback(IDialogResult result, GameV2 game)
        {
            // Yes kills the tracked games and, after a 1-second pause on a pool thread, retries
            // with the low-balance and running-game checks skipped. The pause gives the killed
            // processes time to end before RunGame's name check. The retry's result is discarded.
            if (result.Result == ButtonResult.Yes) 
            {
                _gameRuntimeService.ShutdownRunnedGames();
                Task.Run(() => {
                    Task.Delay(1000).Wait();
                    TryRunGame(game, true, true);
                });
            }
        }

        private void RequiredPaymentDialogCallback(IDialogResult result, GameV2 game)
        {
            if (result.Result == ButtonResult.OK)
            {
                _walletService.ShowView();
            }
        }

        private void LowBalanceDialogCallback(IDialogResult result, GameV2 game)
        {
            if (result.Result == ButtonResult.Yes)
            {
                _walletService.ShowView();
            }

            // No starts the game anyway, but the running-game check still applies and may show the
            // close dialog next.
            if (result.Result == ButtonResult.No)
            {
                TryRunGame(game, true, false);
            }
        }

        private bool RunGame(GameV2 game)
        {
            var fullPath = $"{Helper.GetGameContentFolder(game.UnicName)}/{game.Executable}";
            Log.Debug($"Runner: prepare parh ({fullPath}) runned.");

            // Any process with this executable's file name, whoever started it, blocks the start.
            if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(fullPath)).Length > 0)
            {
                return false;
            }

            var process = Process.Start(new ProcessStartInfo(fullPath, BuildArgs(game.UnicName))
            {
                WorkingDirectory = Path.GetDirectoryName(fullPath)
            });

            // Not awaited: its synchronous part adds the game to the running list, then it keeps
            // running until the game exits while RunGame returns true.
            _gameRuntimeService.CalcRunTimeAsync(game, process);
            Log.Debug($"Runner: Game ({game.UnicName}) runned.");

            Log.Debug($"Runner: Game ({fullPath}) runned.");
            return true;
        }

        private List<string> BuildArgs(string unicName)
        {
            var folder = Path.Combine(Environment.CurrentDirectory, ConfigurationManager.AppSettings["AvatarsSelectorFolder"]);
            var exe = ConfigurationManager.AppSettings["AvatarsSelectorExeName"];
            var settingsPath = Path.Combine(folder, "Settings.json");

            var args = new List<string>();
            args.Add("-monitor");
            // The stored display index is passed one higher: stored 0 becomes -monitor 1.
            args.Add($"{_settings.Display + 1}");
            // Each entry is passed as one argument, so a webcam name or settings path with spaces
            // stays whole.
            args.Add($"webcam={_settings.Webcam}");
            args.Add($"language={_languagesService.Language.Name}");
            args.Add($"unic={unicName}");
            args.Add($"settingsFile={settingsPath}");

            return args;
        }
    }
}
