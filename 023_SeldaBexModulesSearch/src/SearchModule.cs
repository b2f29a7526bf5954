using SeldaBex.Modules.Search.Services;
using SeldaBex.Modules.Search.ViewModels;
using Prism.Ioc;
using Prism.Modularity;

namespace SeldaBex.Modules.Search
{
    /// <summary>
    /// Registers no types; OnInitialized is empty, so the module adds nothing to the container at
    /// startup.
    /// </summary>
    public class SearchModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
