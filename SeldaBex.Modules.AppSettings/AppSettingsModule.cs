/*
 * Registers AppSettingsService with Prism's container as a singleton, so every resolution shares
 * one settings object; initialization does no work.
 */
using Prism.Ioc;
using Prism.Modularity;

namespace SeldaBex.Modules.AppSettings
{
    public class AppSettingsModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<AppSettingsService>();
        }
    }
}
