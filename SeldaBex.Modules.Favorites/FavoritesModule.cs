using LauncherCoreLibrary.Services;
using Prism.Ioc;
using Prism.Modularity;
using SeldaBex.Modules.Favorites.Services;

namespace SeldaBex.Modules.Favorites
{
    public class FavoritesModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One set of favourites for the games list, the filter and the strip.
            containerRegistry.RegisterSingleton<IFavoritesService, FavoritesService>();
        }
    }
}
