/*
 * Registers the API services with the Prism container as singletons: the remote content service,
 * and ApiService under both IApiService and IUpdateInfoProvider, so API calls and update lookups
 * both resolve to ApiService.
 */
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.SelfUpdating;
using SeldaBex.Modules.Api.Services;
using Prism.Ioc;
using Prism.Modularity;

namespace SeldaBex.Modules.Api
{
    public class ApiModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider) { }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IRemoteContentService, RemoteContentService>();
            containerRegistry.RegisterSingleton<IApiService, ApiService>();
            containerRegistry.RegisterSingleton<IUpdateInfoProvider, ApiService>();
        }
    }
}
