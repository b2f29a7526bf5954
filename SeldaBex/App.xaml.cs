/*
 * Starts the application by hand. It sets up Serilog, creates a Unity container and makes it
 * Prism's global ContainerLocator container, and registers platform services, configuration values
 * and dialogs. It then runs RegisterTypes for every module, resolves and registers the main
 * window, and runs OnInitialized for every module in list order. The window is shown last.
 */
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Windows;
using LauncherCoreLibrary;
using LauncherCoreLibrary.Extensions;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Impls;
using LauncherCoreLibrary.ViewModels;
using LauncherCoreLibrary.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Services.Dialogs;
using Serilog;
using Unity;

namespace SeldaBex
{
    /// <summary>
    /// The start: joins the container, every module's registrations and initialisation, then shows
    /// the main window. LauncherModule comes last: its initialisation begins authorization, so every
    /// module that listens to it must be initialised before.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Order matters for OnInitialized. In Unity, a later registration of the same type
        /// replaces an earlier one, so a module lower in the list wins any clash.
        /// </summary>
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
            new SeldaBex.Modules.GameTariffication.GameTarifficationModule(),
            new SeldaBex.Modules.Downloads.DownloadsModule(),
            new SeldaBex.Modules.Accounts.AccountsModule(),
            new SeldaBex.Modules.UserInfo.UserInfoModule(),
            new SeldaBex.Modules.GptExperts.GptExpertsModule(),
            new SeldaBex.Modules.Statistics.StatisticsModule(),
            new SeldaBex.Modules.Wallet.WalletModule(),
            new SeldaBex.Modules.DeviceValidation.DeviceValidationModule(),
            new SeldaBex.Modules.Authorizaton.AuthorizatonModule(),
            new SeldaBex.Modules.SelfUpdating.SelfUpdatingModule(),
            new SeldaBex.Modules.Preparation.PreparationModule(),
            new SeldaBex.Modules.Launcher.LauncherModule(),
        };

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Logs at Debug level and above to a file under AppFolder/Logs, and starts a new file
            // each day, with the date added after the hyphen in the name.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.File(Path.Combine(Helper.AppFolder, "Logs", "launcher-.log"), rollingInterval: RollingInterval.Day)
                .CreateLogger();
            Log.Information("Launcher starting.");

            var container = new UnityContainerExtension(new UnityContainer());
            // This is set before anything is resolved, so code that reaches the container through
            // ContainerLocator gets this one.
            ContainerLocator.Container = container;
            // Types that take a Dispatcher get this application's UI-thread dispatcher.
            container.RegisterInstance(Dispatcher);
            container.RegisterInstance(CultureInfo.CurrentUICulture);
            // The base URIs are registered as named strings; AppSettings gives null for a missing
            // key.
            container.RegisterInstance(ConfigurationManager.AppSettings["ApiBaseUri"], "ApiBaseUri");
            container.RegisterInstance(ConfigurationManager.AppSettings["ContentBaseUri"], "ContentBaseUri");
            container.RegisterSingleton<IRegionManager, RegionManager>();
            container.RegisterSingleton<IDialogService, DialogService>();
            // The four dialog names share one view and view-model pair, and only the registration
            // name tells them apart.
            foreach (var dialog in new[] { DialogServiceExtensions.RequiredPaymentDialog, DialogServiceExtensions.LowBalanceDialog,
                DialogServiceExtensions.ClosePreviewsGameDialog, DialogServiceExtensions.RemoveGameDialog })
                container.RegisterDialog<MessageDialogView, MessageDialogViewModel>(dialog);
            container.RegisterSingleton<IEncriptionService, EncriptionService>();
            container.RegisterSingleton<IDeviceInfoService, DeviceInfoService>();
            container.RegisterSingleton<IStoreService, StoreService>();

            // Every module registers before anything is resolved. A constructor can therefore
            // depend on a type from a module listed later.
            foreach (var module in Modules)
                module.RegisterTypes(container);

            // MainWindow takes AppSettingsService, which AppSettingsModule registers; its region
            // "Main" must exist before LauncherModule navigates there.
            var mainWindow = container.Resolve<MainWindow>();
            // The window is registered as a plain Window so modules initialized next can resolve
            // the main window without knowing its class.
            container.RegisterInstance<Window>(mainWindow);

            foreach (var module in Modules)
                module.OnInitialized(container);

            // The window is shown only after every module's OnInitialized has run.
            mainWindow.Show();
        }
    }
}
