using ApiServer;
using ApiSeldaBex.Entities.KeyActivationResults.Enums;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Wallet;
using Prism.Regions;
using SeldaBex.Modules.Api;
using SeldaBex.Modules.Authorizaton.Services;
using SeldaBex.Modules.Wallet;
using SeldaBex.Modules.Wallet.Services;
using Xunit;

namespace SeldaBex.Tests
{
    /// <summary>
    /// Job 15: the local wallet, balance keys and the welcome key.
    /// </summary>
    public class WalletTests
    {
        /// <summary>
        /// WalletModule also registers WPF views and a view model holding a Dispatcher, which cannot
        /// load here; these are its service registrations.
        /// </summary>
        private static TestApp Wallet(string apiBaseUri = "http://127.0.0.1:9", TestApp savedFrom = null)
        {
            var app = new TestApp(apiBaseUri).With(new ApiModule());
            app.Container.RegisterInstance<IRegionManager>(new RecordingRegionManager());
            app.Container.RegisterSingleton<IAuthorizationService, AuthorizationService>();
            app.Container.RegisterSingleton<IWalletService, LocalWalletService>();
            app.Container.RegisterSingleton<IPaymentKeyActivationService, PaymentKeyActivationService>();
            foreach (var saved in savedFrom?.Saver.Values ?? new())
                app.Saver.Values[saved.Key] = saved.Value;
            return app;
        }

        [Fact]
        public void WalletKeepsItsBalanceAndKeysAndTheWelcomeKeyAddToIt()
        {
            using var server = ApiServerApp.Start("http://127.0.0.1:0", null);
            using var app = Wallet(server.ApiBaseUri);
            new WalletModule().OnInitialized(app.Container);
            var wallet = app.Resolve<IWalletService>();
            wallet.ChangeBalance(150);
            Assert.Equal(150, app.Resolve<LocalWalletService>().Balance);

            var keys = app.Resolve<IPaymentKeyActivationService>();
            Assert.Equal(KeyActivationResultType.KeyNotFound, keys.ActivateKey("AAAA-BBBB-CCCC-DDDD").ResultType);
            Assert.Equal(150, wallet.Balance);
            server.RegisterKey("KEYS-1111-2222-3333", 200);
            var paid = keys.ActivateKey("KEYS-1111-2222-3333");
            Assert.Equal(KeyActivationResultType.Success, paid.ResultType);
            Assert.Equal(200, paid.Amount);
            Assert.Equal(150, server.LastLocalBalance);

            server.RegisterWelcomeKey(500);
            var auth = app.Resolve<IAuthorizationService>();
            auth.RaiseComplete();
            Assert.Equal(650, wallet.Balance);
            auth.RaiseComplete();
            Assert.Equal(650, wallet.Balance);
        }

        [Fact]
        public void WalletOfAnotherDeviceReadsZeroAndOneUnderTheOldIdentifierMovesOver()
        {
            using var app = Wallet();
            app.Resolve<IWalletService>().ChangeBalance(150);

            using var other = Wallet(savedFrom: app);
            other.Device.Id = "device-2";
            other.Device.OldId = "old-device-2";
            Assert.Equal(0, other.Resolve<IWalletService>().Balance);

            using var upgraded = Wallet(savedFrom: app);
            upgraded.Device.Id = "device-new";
            upgraded.Device.OldId = app.Device.Id;
            Assert.Equal(150, upgraded.Resolve<IWalletService>().Balance);
            upgraded.Device.OldId = "old-device-new";
            Assert.Equal(150, upgraded.Resolve<LocalWalletService>().Balance);
        }
    }
}
