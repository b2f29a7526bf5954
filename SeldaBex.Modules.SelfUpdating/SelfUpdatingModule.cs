/*
 * Wires the self-update feature into a Prism application. RegisterTypes registers the updater
 * parts as singletons and registers the update view for navigation, and OnInitialized then starts
 * the check. The check runs on a thread-pool task, so module start-up does not wait for it. Only
 * HasUpdates is handled: it switches the Main region to the update view.
 */
using System.Windows.Threading;
using LauncherCoreLibrary.Services.SelfUpdating;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using System.Threading.Tasks;

namespace SeldaBex.Modules.SelfUpdating
{
    public partial class SelfUpdatingModule : IModule
    {
        private IRegionManager _regionManager;
        private Dispatcher _dispatcher;

        public void OnInitialized(IContainerProvider containerProvider)
        {
            _regionManager = containerProvider.Resolve<IRegionManager>();
            _dispatcher = containerProvider.Resolve<Dispatcher>();

            var updater = containerProvider.Resolve<IUpdater>();
            updater.HasUpdates += Updater_HasUpdates;

            Task.Run(updater.TryUpdateLauncher);
        }

        private void Updater_HasUpdates(object sender, System.EventArgs e)
        {
            // HasUpdates is raised on the thread-pool thread that runs the check, while region
            // navigation has to happen on the dispatcher's thread.
            _dispatcher.BeginInvoke((System.Action) (() =>
            {
                _regionManager.RequestNavigate("Main", "SelfUpdateView");
            }));
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IUpdater, Models.AppUpdater>();
            containerRegistry.RegisterSingleton<ILocalInfoProvider, Models.DefaultLocalInfoProvider>();
            // One downloader, so the update view shows the progress of the download the updater runs.
            containerRegistry.RegisterSingleton<IUpdateDownloader, Models.HttpUpdateDownloader>();
            containerRegistry.RegisterSingleton<IUpdateInstaller, Models.ZipUpdateInstaller>();
            containerRegistry.RegisterForNavigation<Views.SelfUpdateView, ViewModels.SelfUpdateViewModel>();
        }
    }
}
