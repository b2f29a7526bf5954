/*
 * Registers the tariff and session services as single instances and the sessions grid view for
 * navigation. When the module initializes it resolves the three session services, so their
 * constructors start their background loops and event subscriptions at startup instead of on first
 * use.
 */
using SeldaBex.Modules.GameTariffication.Services;
using SeldaBex.Modules.GameTariffication.ViewModels;
using LauncherCoreLibrary.Attributes;
using LauncherCoreLibrary.Services.Tarification;
using Prism.Ioc;
using Prism.Modularity;

namespace SeldaBex.Modules.GameTariffication
{
    [Module(AlwaysLoad = true)]
    public class GameTarifficationModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            containerProvider.Resolve<SessionsManager>();
            containerProvider.Resolve<SessionsBalanceDegreeService>();
            containerProvider.Resolve<UploadSessionsService>();
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // TarifsService is built by the first of these services to need it, and its
            // constructor calls the API and writes the tariff file.
            containerRegistry.RegisterSingleton<TarifsService>();
            // A plain mapping: Unity builds it through the singleton above, so both share one instance.
            containerRegistry.Register<ITarifsService, TarifsService>();
            containerRegistry.RegisterSingleton<UploadSessionsService>();
            containerRegistry.RegisterSingleton<SessionsManager>();
            containerRegistry.RegisterSingleton<SessionsBalanceDegreeService>();
            containerRegistry.RegisterForNavigation<Views.SessionsGrid, SessionsGridViewModel>();
        }
    }
}
