using System.Collections.Generic;
using System.IO;
using System.Linq;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Wallet;
using Newtonsoft.Json.Linq;
using Prism.Regions;
using SeldaBex.Modules.Accounts;
using SeldaBex.Modules.Favorites;
using SeldaBex.Modules.GameRunning;
using SeldaBex.Modules.Launcher.ViewModels;
using SeldaBex.Modules.ScreenResolutions;
using SeldaBex.Modules.Statistics.ViewModels;
using SeldaBex.Modules.Wallet.Services;
using Xunit;

namespace SeldaBex.Tests
{
    /// <summary>
    /// The launcher screen's navigation (job 19 and the wallet service's requests), job 21 about,
    /// job 22 game-run settings.
    /// </summary>
    public class LauncherScreensTests
    {
        private static (TestApp App, RecordingRegionManager Regions) StartLauncher()
        {
            var app = new TestApp().With(new AccountsModule(), new FavoritesModule());
            var regions = new RecordingRegionManager();
            app.Container.RegisterInstance<IRegionManager>(regions);
            // WalletModule, StatisticsModule and LauncherModule also register views, which cannot
            // load here: the registrations this screen needs, as those modules make them.
            app.Container.RegisterSingleton<IWalletService, LocalWalletService>();
            app.Container.RegisterSingleton<StatisticsViewModel>();
            app.Container.RegisterSingleton<LauncherViewModel>();
            return (app, regions);
        }

        [Fact]
        public void StatisticsBackCommandShowsTheGamesList()
        {
            var (app, regions) = StartLauncher();
            using (app)
            {
                app.Resolve<LauncherViewModel>();
                app.Resolve<StatisticsViewModel>().BackToGamesCommand.Execute(null);
                Assert.Equal(new[] { ("LauncherContent", "GamesView") }, regions.Navigations);
            }
        }

        [Fact]
        public void MenuItemsGoThroughTheWalletServiceWhoseRequestsShowTheirScreens()
        {
            var (app, regions) = StartLauncher();
            using (app)
            {
                var launcher = app.Resolve<LauncherViewModel>();
                foreach (var command in new[] { launcher.ShowWalletCommand, launcher.ShowSessionsCommand, launcher.ShowDownloadsCommand,
                    launcher.ShowSettingsCommand, launcher.ShowAboutCommand, launcher.ShowStatisticsCommand, launcher.ShowGamesCommand })
                    command.Execute(null);

                var views = new[] { "WalletView", "SessionsGrid", "DownloadsView", "SettingsView", "AboutView", "StatisticsView", "GamesView" };
                Assert.Equal(views.Select(view => ("LauncherContent", view)), regions.Navigations);

                launcher.ShowHelpCommand.Execute(null);
                Assert.True(launcher.IsHelpVisible);
                launcher.HideHelpCommand.Execute(null);
                Assert.False(launcher.IsHelpVisible);
            }
        }

        [Fact]
        public void AboutShowsTheFallbackVersionWhenTheLauncherExeCannotBeRead()
        {
            using var app = new TestApp();
            // Here the entry assembly is the test host, with no .exe beside it.
            Assert.Equal("1.0.0.0", app.Resolve<AboutViewModel>().Version);
        }

        [Fact]
        public void SettingsOfferTheDisplaysCamerasAndResolutionsAndWriteTheChoiceToGamerunJson()
        {
            using var app = new TestApp().With(new ScreenResolutionsModule(), new GameRunningModule());
            // The displays come through WinForms and the cameras through WMI, neither of which runs
            // here: their lists are doubles.
            app.Container.RegisterInstance<IDisplayInfo>(new Displays());
            app.Container.RegisterInstance<IWebCamInfo>(new Cameras());
            var settings = app.Resolve<SettingsViewModel>();

            Assert.Equal(new[] { "DISPLAY1", "DISPLAY2" }, settings.Displays);
            Assert.Equal(new[] { "Front camera" }, settings.Webcams);
            Assert.Equal(new[] { "1920x1080", "1366x768" }, settings.Resolutions);

            settings.SelectedDisplay = 1;
            settings.SelectedWebcam = "Front camera";
            settings.SelectedResolution = "1366x768";

            var saved = JObject.Parse(File.ReadAllText(Path.Combine(app.Folder, "LauncherData", "gamerun.json")));
            Assert.Equal(1, (int)saved["Display"]);
            Assert.Equal("Front camera", (string)saved["Webcam"]);
            Assert.Equal("1366x768", (string)saved["Resolution"]);
        }

        private sealed class Displays : IDisplayInfo
        {
            public List<string> AllDisplays => new List<string> { "DISPLAY1", "DISPLAY2" };
        }

        private sealed class Cameras : IWebCamInfo
        {
            public List<string> AllCameras => new List<string> { "Front camera" };
        }
    }
}
