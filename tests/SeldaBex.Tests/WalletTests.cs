/*
 * Tests the wallet as the container wires it. The first test runs against a started backend,
 * covering balance changes, payment keys and the welcome key. The second runs with no backend and
 * checks which saved wallets a later start on another identity can read.
 */
using ApiServer;
using ApiSeldaBex.Entities.KeyActivationResults.Enums;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Wallet;
using SeldaBex.Modules.Wallet;
using SeldaBex.Modules.Wallet.Services;
using Xunit;

namespace SeldaBex.Tests
{
    /// <summary>
    /// The local wallet, balance keys and the welcome key.
    /// </summary>
    public class WalletTests
    {
        /// <summary>
        /// Another start with the values the first one saved.
        /// </summary>
        private static TestApp NextStart(TestApp savedFrom)
        {
            // A new folder but the same saved values: only what went through Saver survives into
            // the next start.
            var app = new TestApp();
            foreach (var saved in savedFrom.Saver.Values)
                app.Saver.Values[saved.Key] = saved.Value;
            return app;
        }

        [Fact]
        public void WalletKeepsItsBalanceAndKeysAndTheWelcomeKeyAddToIt()
        {
            using var server = Backend.Start();
            using var app = new TestApp(server.ApiBaseUri);
            // TestApp runs only RegisterTypes, so the test calls the module's OnInitialized
            // itself.
            new WalletModule().OnInitialized(app.Container);
            var wallet = app.Resolve<IWalletService>();
            wallet.ChangeBalance(150);
            // Expects a LocalWalletService resolved on its own to read the same 150.
            Assert.Equal(150, app.Resolve<LocalWalletService>().Balance);

            var keys = app.Resolve<IPaymentKeyActivationService>();
            // An unknown key must leave the balance at 150.
            Assert.Equal(KeyActivationResultType.KeyNotFound, keys.ActivateKey("AAAA-BBBB-CCCC-DDDD").ResultType);
            Assert.Equal(150, wallet.Balance);
            server.RegisterKey("KEYS-1111-2222-3333", 200);
            var paid = keys.ActivateKey("KEYS-1111-2222-3333");
            Assert.Equal(KeyActivationResultType.Success, paid.ResultType);
            Assert.Equal(200, paid.Amount);
            // The backend saw the 150 local balance when the key was activated.
            Assert.Equal(150, server.LastLocalBalance);

            server.RegisterWelcomeKey(500);
            var auth = app.Resolve<IAuthorizationService>();
            auth.RaiseComplete();
            // 650 is the 150 set above plus the 500 welcome key; the second completion must add
            // nothing more.
            Assert.Equal(650, wallet.Balance);
            auth.RaiseComplete();
            Assert.Equal(650, wallet.Balance);
        }

        [Fact]
        public void WalletOfAnotherDeviceReadsZeroAndOneUnderTheOldIdentifierMovesOver()
        {
            using var app = new TestApp();
            app.Resolve<IWalletService>().ChangeBalance(150);

            using var other = NextStart(app);
            other.Device.Id = "device-2";
            other.Device.OldId = "old-device-2";
            // A different current and old identifier reads as an empty wallet.
            Assert.Equal(0, other.Resolve<IWalletService>().Balance);

            using var upgraded = NextStart(app);
            upgraded.Device.Id = "device-new";
            // The old identifier equals the first app's Id, under which the 150 was saved.
            upgraded.Device.OldId = app.Device.Id;
            Assert.Equal(150, upgraded.Resolve<IWalletService>().Balance);
            // After the move, the 150 is still read once the old identifier no longer matches.
            upgraded.Device.OldId = "old-device-new";
            Assert.Equal(150, upgraded.Resolve<LocalWalletService>().Balance);
        }
    }
}
