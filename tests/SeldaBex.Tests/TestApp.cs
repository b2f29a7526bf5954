/*
 * Builds, for each test, a Unity container laid out as the app's: the culture and the two named
 * base URIs, encryption and store services, each listed module's RegisterTypes, a set of
 * hand-written registrations, and finally four in-memory doubles. Each instance moves the
 * process's current directory into its own folder and puts the previous one back on Dispose. The
 * current directory is shared by the whole process, so two apps alive at once both see whichever
 * folder was set last. The assembly attribute runs tests one at a time. WaitUntil lets a test
 * block on work the app does on other threads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Impls;
using LauncherCoreLibrary.Services.SelfUpdating;
using LauncherCoreLibrary.Services.Tarification;
using LauncherCoreLibrary.Services.Wallet;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Services.Dialogs;
using SeldaBex.Modules.Authorizaton.Services;
using SeldaBex.Modules.DeviceValidation.Services;
using SeldaBex.Modules.Downloads.Services;
using SeldaBex.Modules.GameTariffication.Services;
using SeldaBex.Modules.Launcher.ViewModels;
using SeldaBex.Modules.Preparation.Services;
using SeldaBex.Modules.SelfUpdating.Models;
using SeldaBex.Modules.Statistics.ViewModels;
using SeldaBex.Modules.Wallet.Services;
using Unity;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SeldaBex.Tests
{
    /// <summary>
    /// The container as App.xaml.cs joins it: the core registrations, then every module's
    /// registrations. Linux has no registry, no WMI and no WPF, so ISaverLoader, IDeviceInfoService,
    /// IRegionManager and IDialogService are doubles. Each app works in a folder of its own.
    /// </summary>
    internal sealed class TestApp : IDisposable
    {
        // App.Modules, in its order, less the modules whose RegisterTypes names WPF views.
        private static readonly IModule[] Modules =
        {
            new SeldaBex.Modules.SavingLoading.SavingLoadingModule(),
            new SeldaBex.Modules.AppSettings.AppSettingsModule(),
            new SeldaBex.Modules.Languages.LanguagesModule(),
            new SeldaBex.Modules.InternalTime.InternalTimeModule(),
            new SeldaBex.Modules.Api.ApiModule(),
            new SeldaBex.Modules.DisplayInfos.DisplayInfosModule(),
            new SeldaBex.Modules.WebCameras.WebCamerasModule(),
            new SeldaBex.Modules.ScreenResolutions.ScreenResolutionsModule(),
            new SeldaBex.Modules.Favorites.FavoritesModule(),
            new SeldaBex.Modules.GameFiltering.GameFilteringModule(),
            new SeldaBex.Modules.Search.SearchModule(),
            new SeldaBex.Modules.GameUpdating.GameUpdatingModule(),
            new SeldaBex.Modules.GameRunning.GameRunningModule(),
            new SeldaBex.Modules.GameNotifies.GameNotifiesModule(),
            new SeldaBex.Modules.Accounts.AccountsModule(),
            new SeldaBex.Modules.UserInfo.UserInfoModule(),
            new SeldaBex.Modules.GptExperts.GptExpertsModule(),
        };

        /// <summary>
        /// A fresh UnityContainer per TestApp, so registrations made in one app are not seen by
        /// another.
        /// </summary>
        public UnityContainerExtension Container { get; } = new UnityContainerExtension(new UnityContainer());
        /// <summary>
        /// Tests read and seed its Values directly; WalletTests copies them into a new app to stand
        /// for a restart.
        /// </summary>
        public MemorySaverLoader Saver { get; } = new MemorySaverLoader();
        public FakeDeviceInfo Device { get; } = new FakeDeviceInfo();
        public RecordingRegionManager Regions { get; } = new RecordingRegionManager();
        public RecordingDialogService Dialogs { get; } = new RecordingDialogService();
        public string Folder { get; }
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the directory as it
        /// was before the constructor changes it.
        /// </summary>
        private readonly string _previousFolder = Environment.CurrentDirectory;

        /// <summary>
        /// A test that needs no backend passes nothing and gets the loopback defaults.
        /// </summary>
        public TestApp(string apiBaseUri = "http://127.0.0.1:9", string contentBaseUri = "http://127.0.0.1:9/content",
            string folder = null)
        {
            // A folder given again is a second start of the same installation.
            Folder = folder ?? Path.Combine(Path.GetTempPath(), "seldabex-" + Guid.NewGuid().ToString("N"));
            // CreateDirectory does nothing when the folder already exists, so a reused folder
            // keeps its files.
            Directory.CreateDirectory(Folder);
            // From here on, relative paths resolve inside Folder.
            Environment.CurrentDirectory = Folder;
            // Culture is fixed so that any culture-dependent formatting is the same on every
            // machine.
            Container.RegisterInstance(CultureInfo.GetCultureInfo("en-US"));
            // Named registrations: consumers must ask for the string under exactly "ApiBaseUri" or
            // "ContentBaseUri".
            Container.RegisterInstance(apiBaseUri, "ApiBaseUri");
            Container.RegisterInstance(contentBaseUri, "ContentBaseUri");
            Container.RegisterSingleton<IEncriptionService, EncriptionService>();
            Container.RegisterSingleton<IStoreService, StoreService>();

            // Modules register in array order; a later registration of the same type and name
            // replaces an earlier one in Unity.
            foreach (var module in Modules)
                module.RegisterTypes(Container);

            // The modules whose RegisterTypes also names WPF views cannot be compiled here: their
            // other registrations, in App's order, as they make them. Left out, as they hold a
            // Dispatcher or a Window: WalletModule's RestartService, GamesKeyActivationService (it
            // takes RestartService) and WalletViewModel, SelfUpdatingModule's AppUpdater (IUpdater),
            // LauncherModule's GamesViewModel.
            Container.RegisterSingleton<TarifsService>();
            Container.Register<ITarifsService, TarifsService>();
            Container.RegisterSingleton<UploadSessionsService>();
            Container.RegisterSingleton<SessionsManager>();
            Container.RegisterSingleton<SessionsBalanceDegreeService>();
            Container.RegisterSingleton<DownloadsMenuService>();
            Container.RegisterSingleton<StatisticsViewModel>();
            Container.RegisterSingleton<IWalletService, LocalWalletService>();
            Container.RegisterSingleton<IPaymentKeyActivationService, PaymentKeyActivationService>();
            Container.RegisterSingleton<DeviceValidationService>();
            Container.RegisterSingleton<IAuthorizationService, AuthorizationService>();
            Container.RegisterSingleton<ILocalInfoProvider, DefaultLocalInfoProvider>();
            // The same two classes SelfUpdateTests builds by hand to install a package.
            Container.RegisterSingleton<IUpdateDownloader, HttpUpdateDownloader>();
            Container.RegisterSingleton<IUpdateInstaller, ZipUpdateInstaller>();
            Container.RegisterSingleton<IPrepareService, PrepareService>();
            Container.RegisterSingleton<LauncherViewModel>();

            // The doubles, last, so that they win.
            Container.RegisterInstance<ISaverLoader>(Saver);
            Container.RegisterInstance<IDeviceInfoService>(Device);
            Container.RegisterInstance<IRegionManager>(Regions);
            Container.RegisterInstance<IDialogService>(Dialogs);
        }

        /// <summary>
        /// Resolves from this app's container only.
        /// </summary>
        public T Resolve<T>() => Container.Resolve<T>();

        /// <summary>
        /// Waits for work the code does on its own threads.
        /// </summary>
        public static void WaitUntil(Func<bool> condition, int seconds = 15)
        {
            // The deadline is wall-clock time, taken once at the start.
            var end = DateTime.Now.AddSeconds(seconds);
            // The condition is checked before the deadline, so a condition that is already true
            // returns at once even with seconds set to 0.
            while (!condition())
            {
                // On timeout the failing assert throws, ending the test; with the default 15
                // seconds and 50 ms sleeps that is roughly 300 checks.
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            // Only the directory is restored. Folder and its files stay, so passing the same
            // folder to a new TestApp starts on what the last one left.
            Environment.CurrentDirectory = _previousFolder;
        }
    }

    /// <summary>
    /// Missing keys read as null; setting a key again overwrites its value.
    /// </summary>
    internal sealed class MemorySaverLoader : ISaverLoader
    {
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();
        public string GetKeyValue(string propertyKey) => Values.TryGetValue(propertyKey, out var value) ? value : null;
        public void SetKeyValue(string propertyKey, string value) => Values[propertyKey] = value;
    }

    internal sealed class FakeDeviceInfo : IDeviceInfoService
    {
        /// <summary>
        /// Both identifiers are settable, so a test can stand for another device, or for one whose
        /// identifier changed.
        /// </summary>
        public string Id { get; set; } = "device-1";
        public string OldId { get; set; } = "old-device-1";
        public string GetDeviceUniqueIdentifier() => Id;
        public string GetOldUniqueIdentifier() => OldId;
        public string GetDeviceName() => "TEST-PC";
        public string GetProcessorName() => "Test CPU";
        public string GetGraphicDeviceName() => "Test GPU";
        public string GetMemSize() => "16 GB";
        public string GetOperSystem() => "Test OS";
    }
}
