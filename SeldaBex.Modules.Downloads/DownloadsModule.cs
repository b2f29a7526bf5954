/*
 * Registers the downloads module's types with the Prism container: one shared
 * DownloadsMenuService, and DownloadsView paired with DownloadsViewModel for navigation.
 * OnInitialized does nothing.
 */
using SeldaBex.Modules.Downloads.Services;
using SeldaBex.Modules.Downloads.ViewModels;
using SeldaBex.Modules.Downloads.Views;
using LauncherCoreLibrary.Services;
using Prism.Ioc;
using Prism.Modularity;

namespace SeldaBex.Modules.Downloads
{
    public class DownloadsModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<DownloadsMenuService>();
            // Prism registers the view for navigation under its type name, the same string
            // DownloadsMenuService passes to its base.
            containerRegistry.RegisterForNavigation<DownloadsView, DownloadsViewModel>();
        }
    }
}
