/*
 * Checks that AccountViewModel follows AccountService. With no account it shows "?" and no coins.
 * Once an account is set it shows the name's first letter upper-cased and the balance, also in a
 * view model resolved afterwards. It also checks that one balance countdown runs across account
 * changes and that the help command raises the visibility event. UserRatingViewModel must show the
 * backend user's name and rating, and the wallet balance as text, raising Balance when it changes.
 */
using System.Collections.Generic;
using System.Threading;
using ApiServer;
using LauncherCoreLibrary.Services.Wallet;
using SeldaBex.Modules.Accounts.Models;
using SeldaBex.Modules.Accounts.Services;
using SeldaBex.Modules.Accounts.ViewModels;
using SeldaBex.Modules.UserInfo.ViewModels;
using Xunit;

namespace SeldaBex.Tests
{
    /// <summary>
    /// The account widget and help, and the user rating.
    /// </summary>
    public class HeaderWidgetTests
    {
        [Fact]
        public void AccountWidgetShowsTheAccountAndAsksForHelp()
        {
            using var app = new TestApp();
            var accounts = app.Resolve<AccountService>();
            var vm = app.Resolve<AccountViewModel>();
            Assert.Equal("?", vm.LoginSymbol);
            Assert.Null(vm.CoinsCount);

            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            accounts.SetAccount(new Account("player", 42));
            // "player" becomes "P": the first letter, upper-cased.
            Assert.Equal("P", vm.LoginSymbol);
            Assert.Equal(42, vm.CoinsCount);
            Assert.Contains(nameof(vm.LoginSymbol), changed);
            // As in the app, where the widget is built after the account has come.
            var later = app.Resolve<AccountViewModel>();
            Assert.Equal("P", later.LoginSymbol);
            Assert.Equal(42, later.CoinsCount);
            // Another account, once the first one's countdown runs: one countdown runs, a coin a second.
            TestApp.WaitUntil(() => accounts.Account.Balance < 42);
            var second = new Account("second", 100);
            accounts.SetAccount(second);
            Thread.Sleep(3000);
            // Three seconds at a coin a second takes 100 to about 97, and the range allows timing
            // slack. Two countdowns both charging this account would leave it near 94.
            Assert.InRange(second.Balance, 96, 99);

            bool? helpVisible = null;
            accounts.HelpIsVisibleChanged += (s, visible) => helpVisible = visible;
            vm.ShowHelpCommand.Execute(null);
            Assert.True(helpVisible);
        }

        [Fact]
        public void UserRatingShowsTheUserAndFollowsTheBalance()
        {
            using var server = Backend.Start();
            using var app = new TestApp(server.ApiBaseUri);
            var vm = app.Resolve<UserRatingViewModel>();
            Assert.Equal("Test Player", vm.UserName);
            Assert.Equal(1.0, vm.Rating);
            // Balance is text, and an empty wallet shows "0".
            Assert.Equal("0", vm.Balance);

            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            app.Resolve<IWalletService>().ChangeBalance(40);
            Assert.Contains(nameof(vm.Balance), changed);
            Assert.Equal("40", vm.Balance);
        }
    }
}
