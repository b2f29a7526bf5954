using SeldaBex.Infrastructure;
using SeldaBex.Modules.Wallet.Services;
using LauncherCoreLibrary.Services;
using Prism.Ioc;
using Prism.Modularity;
using LauncherCoreLibrary.Services.Wallet;
using SeldaBex.Modules.Wallet.ViewModels;

namespace SeldaBex.Modules.Wallet
{
    public partial class WalletModule : IModule
    {
        /// <summary>
        /// The payment service is never injected into a view here, so without this resolve its
        /// authorization handler would not be attached.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Resolve the payment activation service to trigger its subscription to authorization events
            containerProvider.Resolve<IPaymentKeyActivationService>();
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Singletons, so every consumer shares one balance and the authorization handler is
            // attached only once.
            containerRegistry.RegisterSingleton<IWalletService, LocalWalletService>();
            containerRegistry.RegisterSingleton<IPaymentKeyActivationService, PaymentKeyActivationService>();
            containerRegistry.RegisterSingleton<IGamesKeyActivationService, GamesKeyActivationService>();
            containerRegistry.RegisterSingleton<RestartService>();
            // One wallet screen, whose back request the launcher view model listens to.
            containerRegistry.RegisterSingleton<WalletViewModel>();
            // Navigation to WalletView resolves the singleton view model registered above, so its
            // state carries over between visits.
            containerRegistry.RegisterForNavigation<Views.WalletView, WalletViewModel>();
        }
    }
}
