using SeldaBex.Modules.Search.Services;
using SeldaBex.Modules.Search.ViewModels;
using Prism.Ioc;
using Prism.Modularity;

namespace SeldaBex.Modules.Search
{
    /// <summary>
    /// Registers the search service and the search panel's view model; OnInitialized is empty.
    /// </summary>
    public class SearchModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One search string and one tag list, shared by the games list and its search panel.
            containerRegistry.RegisterSingleton<LauncherCoreLibrary.Services.ISearchService, SearchService>();
            containerRegistry.RegisterSingleton<SearchViewModel>();
        }
    }
}
