using Prism.Ioc;
using Prism.Modularity;
using SeldaBex.Modules.Statistics.Views;
using SeldaBex.Modules.Statistics.ViewModels;

namespace SeldaBex.Modules.Statistics
{
    /// <summary>
    /// Statistics module that registers the statistics view for navigation
    /// </summary>
    public class StatisticsModule : IModule
    {
        /// <summary>
        /// Nothing to do once the container is ready, since the module only contributes a
        /// navigation registration and holds no state.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One statistics view model, whose back request the launcher view model listens to.
            containerRegistry.RegisterSingleton<StatisticsViewModel>();
            // Register views and view models for navigation
            containerRegistry.RegisterForNavigation<StatisticsView, StatisticsViewModel>();
        }
    }
}
