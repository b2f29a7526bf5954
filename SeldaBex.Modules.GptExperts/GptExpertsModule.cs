/*
 * Registers the experts service as a Prism singleton, so every view model resolved from the
 * container shares one instance; initialization adds no views or state.
 */
using SeldaBex.Modules.GptExperts.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace SeldaBex.Modules.GptExperts
{
    public partial class GptExpertsModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<Services.GptExpertsService>();
        }
    }
}
