/*
 * Registers the launch-related services and models with the Prism container as singletons, so
 * every component that resolves them gets the same instance. In particular, one GameRunSettings
 * object holds the loaded settings and one GameRuntimeService holds the list of running games.
 * OnInitialized does nothing.
 */
using SeldaBex.Modules.DisplayInfos.Services;
using SeldaBex.Modules.GameRunning.Models;
using SeldaBex.Modules.GameRunning.Services;
using SeldaBex.Modules.WebCameras.Services;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Impls;
using Prism.Ioc;
using Prism.Modularity;

namespace SeldaBex.Modules.GameRunning
{
    public class GameRunningModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<WebCamInfo>();
            containerRegistry.RegisterSingleton<DisplayInfo>();
            containerRegistry.RegisterSingleton<ResolutionInfo>();
            containerRegistry.RegisterSingleton<IGameRunnerService, GameRunnerService>();
            containerRegistry.RegisterSingleton<IGameRuntimeService, GameRuntimeService>();

            containerRegistry.RegisterSingleton<IGameRunSettings, GameRunSettings>();
        }
    }
}
