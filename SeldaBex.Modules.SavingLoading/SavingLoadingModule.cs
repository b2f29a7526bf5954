/*
 * Registers RegistrySaverLoader as the container's ISaverLoader; module initialization does
 * nothing.
 */
using SeldaBex.Modules.SavingLoading.Services;
using LauncherCoreLibrary.Services;
using Prism.Ioc;
using Prism.Modularity;

namespace SeldaBex.Modules.SavingLoading
{
    public class SavingLoadingModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // As a singleton, one instance is shared by every consumer that resolves ISaverLoader.
            containerRegistry.RegisterSingleton<ISaverLoader, RegistrySaverLoader>();
        }
    }
}
