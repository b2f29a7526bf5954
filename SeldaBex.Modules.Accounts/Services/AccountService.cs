using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using SeldaBex.Modules.Accounts.Models;
using Process = System.Diagnostics.Process;

namespace SeldaBex.Modules.Accounts.Services
{
    public class AccountService
    {
        const string HelpLink = "https://support.example/help-bot";

        public Account Account { get; private set; }

        public event EventHandler<Account> AccountChanged; 
        public event EventHandler<bool> HelpIsVisibleChanged; 

        private CancellationTokenSource _cts;

        public AccountService()
        {
            // The demo account appears about 5.5 seconds after construction, set from a pool
            // thread.
            Task.Run(() =>
            {
                Task.Delay(5500).Wait();
                SetAccount(new Account("Player", 100500));
            });
        }

        public void SetAccount(Account account)
        {
            // Stop the previous countdown before replacing the account; the first call has no
            // token source yet.
            if (Account != null) {
                _cts.Cancel();
            }
            Account = account;
            AccountChanged?.Invoke(this, Account);
            // A cancelled token source stays cancelled, so each account gets a new one; its loop
            // keeps its own token, so the previous loop ends when that one is cancelled.
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            Task.Run(() => Updating(token));
        }

        public void ShowHelp()
        {
            HelpIsVisibleChanged?.Invoke(this, true);
        }

        public void HideHelp()
        {
            HelpIsVisibleChanged?.Invoke(this, false);
        }

        /// <summary>
        /// Drops the balance by one each second with no lower bound, so it can go negative.
        /// </summary>
        void Updating(CancellationToken token)
        {
            // Waits a second, or ends at once when the token is cancelled.
            while (!token.WaitHandle.WaitOne(1000)) {
                Account.Balance--;
            }
        }

        public void OpenLink()
        {
            // UseShellExecute is needed to open a link in the default browser, since .NET 5
            // defaults it to false.
            Process.Start( new ProcessStartInfo( HelpLink ) {UseShellExecute = true} );
        }
    }
}
