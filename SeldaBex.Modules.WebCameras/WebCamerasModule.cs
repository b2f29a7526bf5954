/*
 * Registers WebCamInfo as the single shared IWebCamInfo; nothing is done at initialization.
 */
using LauncherCoreLibrary.Services;
using Prism.Ioc;
using Prism.Modularity;
using SeldaBex.Modules.WebCameras.Services;

namespace SeldaBex.Modules.WebCameras
{
    public class WebCamerasModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IWebCamInfo, WebCamInfo>();
        }
    }
}
