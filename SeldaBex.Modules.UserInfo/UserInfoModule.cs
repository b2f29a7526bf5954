/*
 * Prism module that registers UserInfoService as a singleton, so every resolver shares one cached
 * user and one UserInfoLoaded event.
 */
namespace SeldaBex.Modules.UserInfo;

using SeldaBex.Modules.UserInfo.Services;
using SeldaBex.Modules.UserInfo.ViewModels;

using Prism.Ioc;
using Prism.Modularity;


public partial class UserInfoModule : IModule {

    public void OnInitialized(IContainerProvider containerProvider) { }

    public void RegisterTypes(IContainerRegistry containerRegistry) {
        containerRegistry.RegisterSingleton<UserInfoService>();
    }
}
