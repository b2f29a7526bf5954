/*
 * Prism module that supplies the display-list service to the rest of the launcher.
 */
using LauncherCoreLibrary.Services;
using Prism.Ioc;
using Prism.Modularity;
using SeldaBex.Modules.DisplayInfos.Services;

namespace SeldaBex.Modules.DisplayInfos
{
    public class DisplayInfosModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // As a singleton, every resolve of IDisplayInfo shares one instance, so OnInitialized
            // has nothing left to do.
            containerRegistry.RegisterSingleton<IDisplayInfo, WindowsDisplayAPI_DisplayInfo>();
        }
    }
}
