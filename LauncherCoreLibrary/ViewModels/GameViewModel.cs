/*
 * Wraps one catalogue game for a list card and keeps its State in step with the services it
 * subscribes to. The runtime service reports play time and process start and exit, the updater
 * announces update procedures, and the favourites service flags changes. State gates the Run,
 * Update and Remove commands, and state or installation changes end with RefreshCommands so the
 * buttons re-query CanExecute. Installation is not stored: IsInstalled and HasUpdate read the
 * version file through the store each time they are asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ApiSeldaBex.Entities.Configs;
using LauncherCoreLibrary.Entities;
using LauncherCoreLibrary.Extensions;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Tarification;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace LauncherCoreLibrary.ViewModels
{
    /// <summary>
    /// One game of the catalogue in the games list: its install, update, run, favourite and remove
    /// actions.
    /// </summary>
    public class GameViewModel : BindableBase
    {
        private readonly IStoreService _store;
        private readonly IGameUpdaterService _updater;
        private readonly IGameRunnerService _runner;
        private readonly IFavoritesService _favorites;
        private readonly IDialogService _dialogs;
        private readonly IGameRuntimeService _runtime;
        private readonly ITarifsService _tarifs;
        private GameState _state;
        private double _runTime;
        /// <summary>
        /// Set while an update for this game is being tracked, and null otherwise.
        /// </summary>
        private UpdateProcedure _procedure;

        public GameV2 Game { get; }
        public string Title => Game.Title;

        /// <summary>
        /// Minutes played.
        /// </summary>
        public double RunTime { get => _runTime; private set => SetProperty(ref _runTime, value); }

        public GameState State { get => _state; private set => SetProperty(ref _state, value); }
        public bool IsInstalled => _store.GetVersion(Game) != null;
        /// <summary>
        /// True only when the game is installed and the catalogue version parses and is newer. For
        /// example, installed 1.2.0 with catalogue 1.3 gives true, and an unparsable catalogue
        /// version gives false.
        /// </summary>
        public bool HasUpdate => IsInstalled && Version.TryParse(Game.Version, out var version) && _store.GetVersion(Game) < version;
        public bool IsFavorite => _favorites.IsFavorite(Game.UnicName);
        public UpdateProcedure Procedure { get => _procedure; private set => SetProperty(ref _procedure, value); }

        /// <summary>
        /// Prefers the tariff service's price, and falls back to the catalogue's CostPerHour when
        /// that service has no entry for the game (KeyNotFoundException).
        /// </summary>
        public decimal CostPerHour
        {
            get
            {
                try
                {
                    return _tarifs.GetTariff(Game.UnicName);
                }
                catch (KeyNotFoundException)
                {
                    return Game.CostPerHour;
                }
            }
        }

        public event EventHandler GameSelected;

        public DelegateCommand SelectCommand { get; }
        public DelegateCommand RunCommand { get; }
        public DelegateCommand UpdateCommand { get; }
        public DelegateCommand CancelUpdateCommand { get; }
        public DelegateCommand ToggleFavoriteCommand { get; }
        public DelegateCommand RemoveCommand { get; }

        public GameViewModel(IStoreService store, GameV2 game, IGameUpdaterService updater, IGameRunnerService runner,
            IFavoritesService favorites, IDialogService dialogs, IGameRuntimeService runtime, ITarifsService tarifs)
        {
            _store = store;
            Game = game;
            _updater = updater;
            _runner = runner;
            _favorites = favorites;
            _dialogs = dialogs;
            _runtime = runtime;
            _tarifs = tarifs;

            // Starts from the stored play time; later values arrive through RuntimeChanged.
            RunTime = runtime.GetGameRunTime(game);
            // These events are raised for every game to every card, so each handler first filters
            // by UnicName.
            runtime.RuntimeChanged += (s, e) =>
            {
                if (e.Game.UnicName == Game.UnicName)
                    RunTime = e.Runtime;
            };
            // A game can also start after a dialog's answer, once TryRunGame has returned.
            runtime.GameProcessRunned += (g, p) =>
            {
                if (g.UnicName != Game.UnicName)
                    return;
                State = GameState.StartProgress;
                RefreshCommands();
            };
            runtime.GameProcessExit += (g, p) =>
            {
                // Only a game this card saw starting is reset, so an exit event cannot clear an
                // Updating state.
                if (g.UnicName != Game.UnicName || State != GameState.StartProgress)
                    return;
                State = GameState.None;
                RefreshCommands();
            };
            // The updater announces a procedure before starting it, so its end cannot be missed.
            updater.UpdateBegun += (s, procedure) =>
            {
                if (procedure.Game.UnicName == Game.UnicName)
                    Track(procedure);
            };
            favorites.FavoriteChanged += (s, unicName) =>
            {
                if (unicName == Game.UnicName)
                    RaisePropertyChanged(nameof(IsFavorite));
            };

            SelectCommand = new DelegateCommand(() => GameSelected?.Invoke(this, EventArgs.Empty));
            // Run and Remove need an installed game and an idle card, while Update needs only an
            // idle card, so it also serves as the install action.
            RunCommand = new DelegateCommand(Run, () => IsInstalled && State == GameState.None);
            UpdateCommand = new DelegateCommand(Update, () => State == GameState.None);
            // This command has no CanExecute; when there is no procedure it does nothing.
            CancelUpdateCommand = new DelegateCommand(() => Procedure?.Cancel());
            ToggleFavoriteCommand = new DelegateCommand(() => _favorites.SetFavorite(Game.UnicName, !IsFavorite));
            RemoveCommand = new DelegateCommand(Remove, () => IsInstalled && State == GameState.None);

            // A card built while its game's update runs (the list is rebuilt on the store's Updated).
            var queued = updater.UpdatesQueue.FirstOrDefault(x => x.Game.UnicName == Game.UnicName);
            if (queued != null)
                Track(queued);
        }

        private void Run()
        {
            State = GameState.StartBegin;
            // The state is reset only if it is still StartBegin, so a StartProgress already set by
            // the GameProcessRunned handler is kept.
            if (_runner.TryRunGame(Game))
                State = GameState.StartProgress;
            else if (State == GameState.StartBegin)
                State = GameState.None;
            RefreshCommands();
        }

        private void Update()
        {
            _updater.UpdateGame(Game);
        }

        private void Track(UpdateProcedure procedure)
        {
            Procedure = procedure;
            State = GameState.Updating;
            // Completed, Failed and Canceled all lead to EndUpdate, so the card returns to None
            // and rereads its installation whatever the outcome.
            procedure.Completed += (s, e) => EndUpdate();
            procedure.Failed += (s, e) => EndUpdate();
            procedure.Canceled += (s, e) => EndUpdate();
            RefreshCommands();
        }

        private void EndUpdate()
        {
            // Clearing Procedure turns CancelUpdateCommand back into a no-op.
            Procedure = null;
            State = GameState.None;
            RefreshInstallation();
        }

        private void Remove()
        {
            _dialogs.ShowRemoveGameDialog(Game.Title, result =>
            {
                // Any answer other than Yes leaves the game installed.
                if (result.Result != ButtonResult.Yes)
                    return;
                _store.Remove(Game);
                RefreshInstallation();
            });
        }

        private void RefreshInstallation()
        {
            // These values are computed from the store, so they must be announced explicitly after
            // it changes.
            RaisePropertyChanged(nameof(IsInstalled));
            RaisePropertyChanged(nameof(HasUpdate));
            RefreshCommands();
        }

        private void RefreshCommands()
        {
            // The commands do not watch State themselves, so each change must be signalled here.
            RunCommand.RaiseCanExecuteChanged();
            UpdateCommand.RaiseCanExecuteChanged();
            RemoveCommand.RaiseCanExecuteChanged();
        }
    }
}
