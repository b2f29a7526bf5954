/*
 * Checks launcher navigation as recorded by the test region manager. Each menu command goes
 * through the wallet service and lands its view in the "LauncherContent" region, and the
 * statistics back command returns to GamesView. About must fall back to a fixed version when no
 * launcher executable can be read. SettingsViewModel builds its lists from injected display and
 * camera doubles and writes each choice to LauncherData/gamerun.json.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LauncherCoreLibrary.Services;
using Newtonsoft.Json.Linq;
using SeldaBex.Modules.Launcher.ViewModels;
using SeldaBex.Modules.Statistics.ViewModels;
using Xunit;

namespace SeldaBex.Tests
{
    /// <summary>
    /// The launcher screen's navigation (its menu and the wallet service's requests), the about
    /// screen and the game-run settings.
    /// </summary>
    public class LauncherScreensTests
    {
        [Fact]
        public void StatisticsBackCommandShowsTheGamesList()
        {
            using var app = new TestApp();
            // The launcher view model is resolved though not used, so the navigation the back
            // command requests has the launcher screen present to carry it out.
            app.Resolve<LauncherViewModel>();
            app.Resolve<StatisticsViewModel>().BackToGamesCommand.Execute(null);
            Assert.Equal(new[] { ("LauncherContent", "GamesView") }, app.Regions.Navigations);
        }

        [Fact]
        public void MenuItemsGoThroughTheWalletServiceWhoseRequestsShowTheirScreens()
        {
            using var app = new TestApp();
            var launcher = app.Resolve<LauncherViewModel>();
            foreach (var command in new[] { launcher.ShowWalletCommand, launcher.ShowSessionsCommand, launcher.ShowDownloadsCommand,
                launcher.ShowSettingsCommand, launcher.ShowAboutCommand, launcher.ShowStatisticsCommand, launcher.ShowGamesCommand })
                command.Execute(null);

            var views = new[] { "WalletView", "SessionsGrid", "DownloadsView", "SettingsView", "AboutView", "StatisticsView", "GamesView" };
            // One navigation per command, in the order the commands ran.
            Assert.Equal(views.Select(view => ("LauncherContent", view)), app.Regions.Navigations);

            launcher.ShowHelpCommand.Execute(null);
            Assert.True(launcher.IsHelpVisible);
            launcher.HideHelpCommand.Execute(null);
            Assert.False(launcher.IsHelpVisible);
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
            using var app = new TestApp();
            // The displays come through WinForms and the cameras through WMI, neither of which runs
            // here: their lists are doubles.
            app.Container.RegisterInstance<IDisplayInfo>(new Displays());
            app.Container.RegisterInstance<IWebCamInfo>(new Cameras());
            // Resolved only after both doubles are registered, so its lists come from them.
            var settings = app.Resolve<SettingsViewModel>();

            Assert.Equal(new[] { "DISPLAY1", "DISPLAY2" }, settings.Displays);
            Assert.Equal(new[] { "Front camera" }, settings.Webcams);
            // The resolutions come from neither double: the view model supplies them itself.
            Assert.Equal(new[] { "1920x1080", "1366x768" }, settings.Resolutions);

            settings.SelectedDisplay = 1;
            settings.SelectedWebcam = "Front camera";
            settings.SelectedResolution = "1366x768";

            // The file is read straight after the setters with no save call, so each setter must
            // write gamerun.json itself.
            var saved = JObject.Parse(File.ReadAllText(Path.Combine(app.Folder, "LauncherData", "gamerun.json")));
            // The chosen display is stored as the same index that was set.
            Assert.Equal(1, (int)saved["Display"]);
            Assert.Equal("Front camera", (string)saved["Webcam"]);
            Assert.Equal("1366x768", (string)saved["Resolution"]);
        }

        private sealed class Displays : IDisplayInfo
        {
            /// <summary>
            /// Each read returns a new list with the same two names.
            /// </summary>
            public List<string> AllDisplays => new List<string> { "DISPLAY1", "DISPLAY2" };
        }

        private sealed class Cameras : IWebCamInfo
        {
            public List<string> AllCameras => new List<string> { "Front camera" };
        }
    }
}
