/*
 * Registers one shared preparation service and makes PrepareView, with its view model, available
 * for navigation by name.
 */
using LauncherCoreLibrary.Services;
using Prism.Ioc;
using Prism.Modularity;
using SeldaBex.Modules.Preparation.Services;
using SeldaBex.Modules.Preparation.ViewModels;
using SeldaBex.Modules.Preparation.Views;

namespace SeldaBex.Modules.Preparation
{
    public class PreparationModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider) { }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One preparation shared by the launcher module, which begins it, and its subscribers.
            containerRegistry.RegisterSingleton<IPrepareService, PrepareService>();
            // This makes the "PrepareView" name resolvable when PrepareService navigates to it in
            // the "Main" region.
            containerRegistry.RegisterForNavigation<PrepareView, PrepareViewModel>();
        }
    }
}
