/*
 * Turns the launcher menu into navigation requests for one content region. Most menu commands only
 * call a wallet-service method, and the view changes when one of the wallet service's ...Requested
 * events reaches a handler here. Games and statistics navigate directly. Balance, help visibility
 * and favourites-strip visibility are copied from service events into bindable properties, each
 * seeded once from the service's current value.
 */
using System;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Wallet;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using SeldaBex.Modules.Accounts.Services;
using SeldaBex.Modules.Statistics.ViewModels;

namespace SeldaBex.Modules.Launcher.ViewModels
{
    /// <summary>
    /// The launcher screen: its menu, the balance in the header, the favourites strip and the help
    /// panel. Shows in "LauncherContent" what the wallet service's Show... requests and the screens'
    /// back-to-games requests ask for.
    /// </summary>
    public class LauncherViewModel : BindableBase
    {
        /// <summary>
        /// Every Navigate call targets this one region name, so all menu screens replace one
        /// another in the same place.
        /// </summary>
        private const string ContentRegion = "LauncherContent";
        private readonly IRegionManager _regionManager;
        private int _balance;
        private bool _isFavoritesStripVisible;
        private bool _isHelpVisible;

        public int Balance { get => _balance; private set => SetProperty(ref _balance, value); }
        public bool IsFavoritesStripVisible { get => _isFavoritesStripVisible; private set => SetProperty(ref _isFavoritesStripVisible, value); }
        public bool IsHelpVisible { get => _isHelpVisible; private set => SetProperty(ref _isHelpVisible, value); }

        public DelegateCommand ShowGamesCommand { get; }
        public DelegateCommand ShowWalletCommand { get; }
        public DelegateCommand ShowDownloadsCommand { get; }
        public DelegateCommand ShowSessionsCommand { get; }
        public DelegateCommand ShowStatisticsCommand { get; }
        public DelegateCommand ShowSettingsCommand { get; }
        public DelegateCommand ShowAboutCommand { get; }
        public DelegateCommand ShowHelpCommand { get; }
        public DelegateCommand OpenHelpLinkCommand { get; }
        public DelegateCommand HideHelpCommand { get; }

        /// <summary>
        /// WalletViewModel holds a Dispatcher, so its back request is joined to
        /// OnBackToGamesRequested by LauncherModule rather than taken here.
        /// </summary>
        public LauncherViewModel(IRegionManager regionManager, IWalletService walletService, StatisticsViewModel statistics,
            AccountService accountService, IFavoritesService favoritesService)
        {
            _regionManager = regionManager;

            // Menu items go through the wallet service where it has a Show... for them.
            ShowGamesCommand = new DelegateCommand(() => Navigate("GamesView"));
            // These commands do not navigate in this class; the view changes only when the
            // matching ...Requested handler below runs.
            ShowWalletCommand = new DelegateCommand(walletService.ShowView);
            ShowDownloadsCommand = new DelegateCommand(walletService.ShowDownloads);
            ShowSessionsCommand = new DelegateCommand(walletService.ShowSessions);
            ShowStatisticsCommand = new DelegateCommand(() => Navigate("StatisticsView"));
            ShowSettingsCommand = new DelegateCommand(walletService.ShowSettings);
            ShowAboutCommand = new DelegateCommand(walletService.ShowAbout);
            ShowHelpCommand = new DelegateCommand(walletService.ShowHelp);
            // Opening the help link and hiding help are handled by AccountService, not by region
            // navigation.
            OpenHelpLinkCommand = new DelegateCommand(accountService.OpenLink);
            HideHelpCommand = new DelegateCommand(accountService.HideHelp);

            // These handlers are never detached, so each LauncherViewModel that is created stays
            // subscribed to the services for as long as they live.
            walletService.ShowRequested += () => Navigate("WalletView");
            walletService.ShowSessionsRequested += () => Navigate("SessionsGrid");
            walletService.ShowDownloadsRequested += () => Navigate("DownloadsView");
            walletService.ShowSettingsRequested += () => Navigate("SettingsView");
            walletService.ShowAboutRequested += () => Navigate("AboutView");
            // Help is shown by AccountService rather than navigated to; IsHelpVisible follows its
            // HelpIsVisibleChanged event below.
            walletService.ShowHelpRequested += accountService.ShowHelp;
            statistics.BackToGamesRequested += OnBackToGamesRequested;

            // The event argument is ignored, and Balance is read again from BalanceShort.
            walletService.BalanceChanged += _ => Balance = walletService.BalanceShort;
            accountService.HelpIsVisibleChanged += (s, isVisible) => IsHelpVisible = isVisible;
            favoritesService.FavoritesStripVisibleChanged += (s, isVisible) => IsFavoritesStripVisible = isVisible;
            // Seeding comes after subscribing, so a change raised in between is not lost; if the
            // order were reversed, a change between the read and the subscription would leave
            // stale values.
            Balance = walletService.BalanceShort;
            IsFavoritesStripVisible = favoritesService.IsFavoritesStripVisible;
        }

        /// <summary>
        /// This is public and uses the EventHandler shape so that back-to-games events outside this
        /// class can be attached to it. The sender and arguments are ignored.
        /// </summary>
        public void OnBackToGamesRequested(object sender, EventArgs e) => Navigate("GamesView");

        /// <summary>
        /// The view name is passed to RequestNavigate unchecked, so a name that was not registered
        /// for navigation shows nothing new.
        /// </summary>
        private void Navigate(string viewName) => _regionManager.RequestNavigate(ContentRegion, viewName);
    }
}
