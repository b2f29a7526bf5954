/*
 * Builds one GameViewModel per store game and shows them through a filtered, sorted collection
 * view. It also tracks the selected game and the favourites subset. The store's Updated event
 * triggers a full rebuild through SetGames, unless a game is currently starting. Filter changes
 * refresh the existing view, and favourite changes re-announce FavoriteGames. LoadedCommand and
 * UnloadedCommand show and hide the favourites strip and clear the selection on load.
 */
using SeldaBex.Modules.Search.ViewModels;
using LauncherCoreLibrary.Entities;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.ViewModels;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Serilog;
using System.Windows.Data;
using System.Collections.Generic;
using System.ComponentModel;
using LauncherCoreLibrary.Services.Tarification;

namespace SeldaBex.Modules.Launcher.ViewModels
{
    public class GamesViewModel : BindableBase, IGamesViewModelsProvider
    {
        private readonly Window _mainWindow;
        private readonly IDialogService _dialogService;
        private readonly IStoreService _store;
        private readonly IGameUpdaterService _updater;
        private readonly IGameRunnerService _runner;
        private readonly IGamesFilter _gamesFilter;
        private readonly IFavoritesService _favoritesService;
        private readonly IGameRuntimeService _gameRuntimeService;
        private readonly ITarifsService _tarifsService;


        private DelegateCommand<GameViewModel> _selectGameCommand;
        private DelegateCommand _unSelectGameCommand;
        private DelegateCommand _loadedCommand;

        private ObservableCollection<GameViewModel> _games;
        private GameViewModel _selectedGame;
        private CollectionViewSource _cvs;

        private SearchViewModel _searchViewModel;
        private DelegateCommand _unloadedCommand;

        public GameViewModel SelectedGame 
        { 
            get => _selectedGame;
            set 
            {
                // HasSelectedGame has no field of its own, so its change is raised here after
                // every assignment, including null.
                SetProperty(ref _selectedGame, value);
                RaisePropertyChanged(nameof(HasSelectedGame));
            }
        }

        public bool HasSelectedGame => SelectedGame != null;

        public ObservableCollection<GameViewModel> Games 
        {
            get => _games;
            set
            {
                SetProperty(ref _games, value);
            }
        }

        public ICollectionView GamesCollectionView { get; private set; }

        public DelegateCommand<GameViewModel> SelectGameCommand => _selectGameCommand ??= new DelegateCommand<GameViewModel>(SelectGame);
        public DelegateCommand UnSelectGameCommand => _unSelectGameCommand ??= new DelegateCommand(UnselectGame);

        public DelegateCommand LoadedCommand => _loadedCommand ??= new DelegateCommand(Loaded);
        public SearchViewModel SearchViewModel 
        { 
            get => _searchViewModel;
            set 
            {
                SetProperty(ref _searchViewModel, value);
            } 

        }

        public List<GameViewModel> FavoriteGames
        {
            get
            {
                // FavoriteGames is recomputed on every get, so each FavoriteChanged or rebuild
                // must raise its change for bindings to read it again. Games is non-null after
                // construction because the first SetGames call always builds it.
                return Games.Where(x => _favoritesService.FavoriteUnicNames.Contains(x.Game.UnicName)).ToList();
            }
        }

        public GamesViewModel(
            Window mainWindow,
            IDialogService dialogService, 
            IStoreService store, 
            IGameUpdaterService updater, 
            IGameRunnerService runner,
            IGamesFilter gamesFilter,
            SearchViewModel searchVm,
            IFavoritesService favoritesService,
            IGameRuntimeService gameRuntimeService,
            ITarifsService tarifsService)
        {
            Log.Debug("GamesVM creating...");
            _mainWindow = mainWindow;
            _dialogService = dialogService;
            _store = store;
            _updater = updater;
            _runner = runner;
            _gamesFilter = gamesFilter;
            gamesFilter.Changed += (s, e) =>
            {
                // Refresh re-runs GamesCollection_Filter over the current view without rebuilding
                // the game view models.
                GamesCollectionView.Refresh();
            };
            _store.Updated += (s, e) =>
            {                
                // Every store update replaces all game view models; the start-in-progress check in
                // SetGames is the only thing that skips it.
                SetGames();
            };

            SearchViewModel = searchVm;
            _favoritesService = favoritesService;
            _gameRuntimeService = gameRuntimeService;
            _tarifsService = tarifsService;

            _favoritesService.FavoriteChanged += (s, e) =>
            {
                RaisePropertyChanged(nameof(FavoriteGames));
            };

            SetGames();

            Log.Debug("GamesVM created...");
        }

        private void SetGames()
        {
            if(Games != null)
            {
                // While any game is in StartBegin or StartProgress, the rebuild is skipped so that
                // game's view model is not replaced mid-start. The skipped update is not queued;
                // only a later Updated rebuilds.
                if (Games.Any(x => x.State == GameState.StartBegin || x.State == GameState.StartProgress))
                    return;
            }

            Log.Debug("Begin set games...");
            var games = _store.Games
                .Select(game => new GameViewModel(_store, game, _updater, _runner, _favoritesService, _dialogService, _gameRuntimeService, _tarifsService))
                .ToArray();

            // Each game's own GameSelected event is routed into SelectGame, just like
            // SelectGameCommand.
            foreach (var game in games)
                game.GameSelected += OnGameSelected;
            
            Games = new ObservableCollection<GameViewModel>(games);

            // A new CollectionViewSource is made on every rebuild, so GamesCollectionView becomes
            // a new object, and the change raised below makes bindings switch to it.
            _cvs = new CollectionViewSource();
            // Games are ordered by RunTime, largest first, with ties ordered by Title descending.
            // For example, RunTime 5 comes before 2, and with equal RunTime "B" comes before "A".
            // Both names are property names looked up on GameViewModel.
            _cvs.SortDescriptions.Add(new SortDescription("RunTime", ListSortDirection.Descending));
            _cvs.SortDescriptions.Add(new SortDescription("Title", ListSortDirection.Descending));
            _cvs.Filter += GamesCollection_Filter;
            _cvs.Source = Games;
            GamesCollectionView = _cvs.View;
            GamesCollectionView.Refresh();                       

            RaisePropertyChanged(nameof(FavoriteGames));
            RaisePropertyChanged(nameof(GamesCollectionView));
            Log.Debug("Games setted.");

            Log.Debug($"Games count: { Games.Count}");
            Log.Debug($"Installed games: {Games.Count(x => x.IsInstalled)}");
        }

        private void OnGameSelected(object sender, EventArgs e)
        {
            var game = (GameViewModel)sender;
            SelectGame(game);
        }

        private void GamesCollection_Filter(object sender, FilterEventArgs e)
        {
            var game = (GameViewModel)e.Item;
            // The filter checks the underlying Game entity, not the view model.
            e.Accepted = _gamesFilter.IsAccepted(game.Game);
        }

        private void SelectGame(GameViewModel selectedGame)
        {
            SelectedGame = selectedGame;
        }

        private void UnselectGame()
        {
            SelectedGame = null;
        }

        private void Loaded()
        {
            // Each load starts with no game selected and the favourites strip shown; Unloaded
            // hides the strip again.
            UnselectGame();
            _favoritesService.SetFavoritesStripVisible(true);
        }

        public System.Windows.Input.ICommand UnloadedCommand => _unloadedCommand ??= new DelegateCommand(Unloaded);

        private void Unloaded()
        {
            _favoritesService.SetFavoritesStripVisible(false);
        }

    }
}
