/*
 * Exposes the current account to a view as a one-letter login symbol and a coin count, and raises
 * change notifications when the service swaps accounts or the account's login or balance changes.
 * It subscribes to the service in the constructor and moves its handlers from the old account to
 * the new one on each swap. The help command only forwards to the service.
 */
using Prism.Mvvm;
using SeldaBex.Modules.Accounts.Models;
using SeldaBex.Modules.Accounts.Services;
using System;
using System.Windows.Input;

namespace SeldaBex.Modules.Accounts.ViewModels
{
    public class AccountViewModel : BindableBase
    {
        private readonly AccountService _accountService;
        private Account _account;
        private Prism.Commands.DelegateCommand _showHelpCommand;
        private bool _isFullOpen;

        /// <summary>
        /// Returns "?" when there is no account or the login is null or empty; otherwise it returns
        /// the first character upper-cased, so the login "player" gives "P".
        /// </summary>
        public string LoginSymbol
        {
            get {
                if (_account == null) {
                    return "?";
                }

                if (_account.Login == null) {
                    return "?";
                }

                if (_account.Login.Length == 0) {
                    return "?";
                }

                return _account.Login.ToCharArray()[0].ToString().ToUpper();
            }
        }

        public bool IsFullOpen { get => _isFullOpen;
            set => SetProperty(ref _isFullOpen, value);
        }

        /// <summary>
        /// Stays null rather than 0 until the service has handed over an account.
        /// </summary>
        public int? CoinsCount { get => _account?.Balance;}

        public ICommand ShowHelpCommand => _showHelpCommand ??= new Prism.Commands.DelegateCommand(ShowHelp);


        public AccountViewModel(AccountService accountService)
        {
            _accountService = accountService;
            accountService.AccountChanged += OnAccountChanged;

            // The service may already hold an account when this view model is built; without this
            // step the bindings would stay empty until the next swap.
            if (accountService.Account != null) {
                _account = accountService.Account;
                SubscribeAccount(_account);
            }
        }

        private void OnAccountChanged(Object sender, Account e)
        {
            // Unhooking the replaced account stops its later login or balance events from raising
            // notifications that would be read against the new account.
            if (_account != null) {
                 UnsubscribeAccount(_account);
            }
            _account = e;
            SubscribeAccount(_account);
            
            RaisePropertyChanged(nameof(LoginSymbol));
            RaisePropertyChanged(nameof(CoinsCount));
        }

        private void UnsubscribeAccount(Account account)
        {
            account.LoginChanged -= OnLoginChanged;
            account.BalanceChanged -= OnBalanceChanged;
        }

        private void SubscribeAccount(Account account)
        {
            account.LoginChanged += OnLoginChanged;
            account.BalanceChanged += OnBalanceChanged;
        }

        private void OnBalanceChanged(object sender, int e)
        {
            RaisePropertyChanged(nameof(CoinsCount));
        }

        private void OnLoginChanged(object sender, string e)
        {
            RaisePropertyChanged(nameof(LoginSymbol));
        }

        private void ShowHelp()
        {
            _accountService.ShowHelp();
        }
    }
}
