/*
 * Sets up the launcher screens in Prism and runs the startup sequence of authorize, then prepare,
 * then show the games. Prism calls RegisterTypes first, then OnInitialized, which resolves the
 * services and starts authorization. OnAuthorized hands the token to the API service. It then
 * either sends a blocked device to ValidateDeviceView or starts the game notification server and
 * begins preparation. PrepareCompleted shows LauncherView in the Main region and then GamesView
 * inside it. Both navigations are queued on the Dispatcher with BeginInvoke, so they run
 * asynchronously on that dispatcher's thread.
 */
using SeldaBex.Modules.Favorites.Views;
using SeldaBex.Modules.Launcher.ViewModels;
using SeldaBex.Modules.Launcher.Views;
using SeldaBex.Modules.Wallet.ViewModels;
using LauncherCoreLibrary;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.GameNotifiesServer;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Windows;
using System.Windows.Threading;

namespace SeldaBex.Modules.Launcher
{
    public partial class LauncherModule : IModule
    {
        private Dispatcher _dispatcher;
        private IRegionManager _regionManager;
        private IPrepareService _prepareService;
        private IAuthorizationService _authService;
        private IApiService _apiService;
        private IGameNotifiesServer _gameNotifiesServer;

        public void OnInitialized(IContainerProvider containerProvider)
        {
            _dispatcher = containerProvider.Resolve<Dispatcher>();
            _regionManager = containerProvider.Resolve<IRegionManager>();
            _prepareService = containerProvider.Resolve<IPrepareService>();
            _authService = containerProvider.Resolve<IAuthorizationService>();
            _apiService = containerProvider.Resolve<IApiService>();
            _gameNotifiesServer = containerProvider.Resolve<IGameNotifiesServer>();

            // WalletViewModel holds a Dispatcher, so the launcher's view model does not take it:
            // its back request is joined here.
            containerProvider.Resolve<WalletViewModel>().BackToGamesRequested +=
                containerProvider.Resolve<LauncherViewModel>().OnBackToGamesRequested;

            // Both handlers are attached before BeginAuthorize, so a Completed raised while
            // authorization runs is still handled.
            _authService.Completed += OnAuthorized;
            _prepareService.Completed += PrepareCompleted;
            _authService.BeginAuthorize();
        }

        private void OnAuthorized(object sender, string token)
        {
            // The token goes to the API service before the blocked check, so the device validation
            // screen can also make authorized calls.
            _apiService.SetAuthToken(token);

            if (_authService.IsBlocked)
            {
                // A blocked device gets only the validation screen: the notification server is not
                // started and preparation never begins, so PrepareCompleted never fires.
                _dispatcher.BeginInvoke(() =>
                {
                    _regionManager.RequestNavigate("Main", "ValidateDeviceView");
                });
                return;
            }

            _gameNotifiesServer.Start();
            _prepareService.BeginPrepare();
        }

        private void PrepareCompleted(object sender, EventArgs e)
        {
            _dispatcher.BeginInvoke(() =>
            {
                // The callback runs after the Main navigation finishes. A failed navigation
                // rethrows its error, and GamesView is requested in LauncherContent only after
                // LauncherView was placed successfully.
                _regionManager.RequestNavigate("Main", nameof(LauncherView), (navResult) =>
                {
                    if (navResult.Result == false)
                        throw navResult.Error;

                    _regionManager.RequestNavigate("LauncherContent", "GamesView");
                });
            });
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One launcher view model listening to the wallet and the screens; one games list
            // shared by GamesView and the favourites strip.
            containerRegistry.RegisterSingleton<LauncherViewModel>();
            containerRegistry.RegisterSingleton<GamesViewModel>();
            containerRegistry.RegisterForNavigation<LauncherView, LauncherViewModel>();
            containerRegistry.RegisterForNavigation<GamesView, GamesViewModel>();
            containerRegistry.RegisterForNavigation<SettingsView, SettingsViewModel>();
            containerRegistry.RegisterForNavigation<AboutView, AboutViewModel>();
            // FavoritesStripView is registered explicitly because its view model lives in this
            // module rather than following the naming convention.
            ViewModelLocationProvider.Register(typeof(FavoritesStripView), typeof(GamesViewModel));
        }
    }
}
