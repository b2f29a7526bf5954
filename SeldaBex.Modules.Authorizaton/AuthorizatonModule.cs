using LauncherCoreLibrary.Services;
using SeldaBex.Modules.Authorizaton.Services;
using SeldaBex.Modules.Authorizaton.ViewModels;
using SeldaBex.Modules.Authorizaton.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace SeldaBex.Modules.Authorizaton
{
    /// <summary>
    /// Модуль авторизации.
    /// </summary>
    public partial class AuthorizatonModule : IModule
    {
        /// <summary>
        /// This field is never assigned, so OnInitialized cannot rely on it holding a service.
        /// </summary>
        private IPrepareService _prepareService;

        /// <summary>
        /// Вызывается после инициализации модуля.
        /// </summary>
        /// <param name="containerProvider">Провайдер контейнера зависимостей.</param>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IAuthorizationService, AuthorizationService>();
            containerRegistry.RegisterForNavigation<AuthorizationView, AuthorizationViewModel>();
        }
    }
}
