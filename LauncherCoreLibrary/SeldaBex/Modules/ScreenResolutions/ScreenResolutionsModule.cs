/*
 * Prism module that registers ResolutionInfo as the container's IResolutionInfo at module load;
 * OnInitialized does nothing.
 */
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Impls;
using Prism.Ioc;
using Prism.Modularity;

namespace SeldaBex.Modules.ScreenResolutions
{
    public class ScreenResolutionsModule: IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Singleton registration means every resolve of IResolutionInfo returns one shared
            // instance.
            containerRegistry.RegisterSingleton<IResolutionInfo, ResolutionInfo>();
        }
    }
}
