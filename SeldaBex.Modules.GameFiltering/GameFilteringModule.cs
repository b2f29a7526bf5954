/*
 * Registers a single shared GamesFilter as IGamesFilter, so every consumer resolving it sees the
 * same filter state.
 */
using LauncherCoreLibrary.Services;
using Prism.Ioc;
using Prism.Modularity;

namespace SeldaBex.Modules.GameFiltering
{
    public class GameFilteringModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IGamesFilter, Services.GamesFilter>();
        }
    }
}
