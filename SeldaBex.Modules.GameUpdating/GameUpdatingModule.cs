/*
 * Registers the game updater as a single shared container instance, so every consumer of
 * IGameUpdaterService works with the same update queue.
 */
using Prism.Ioc;
using Prism.Modularity;
using SeldaBex.Modules.GameUpdating.Services;
using LauncherCoreLibrary.Services;

namespace SeldaBex.Modules.GameUpdating
{
    public class GameUpdatingModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {

        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IGameUpdaterService, GameUpdaterService>();
        }
    }
}
