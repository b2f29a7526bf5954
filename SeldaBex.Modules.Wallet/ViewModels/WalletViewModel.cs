/*
 * Backs the wallet screen: it shows the coin balance, takes a payment key and reports the
 * activation result. A three-state machine (waiting for a key, activating, showing the result)
 * drives the view, and each state's Enter and Exit flip one visibility flag. Activate moves to the
 * activating state and sends the key to the payment service on a worker thread. A success credits
 * the wallet, each outcome fills RefillReport, and the result state follows unless Back or Retry
 * cancelled in the meantime. Balance changes from the wallet service are copied into CoinsCount on
 * the UI dispatcher.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SeldaBex.Infrastructure;
using SeldaBex.Infrastructure.StateMachines;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Wallet;
using LauncherCoreLibrary.Entities.Wallet;
using Microsoft.Xaml.Behaviors.Core;
using Prism.Mvvm;
using Prism.Regions;
using Serilog;
using WalletServices = LauncherCoreLibrary.Services.Wallet;
using System.Windows.Threading;

namespace SeldaBex.Modules.Wallet.ViewModels
{
    public class WalletViewModel : BindableBase
    {
        private int _coinsCount;
        private readonly IWalletService _walletService;
        private readonly IPaymentKeyActivationService _paymentKeyActivationService;
        private readonly IRegionManager _regionManager;
        private readonly Dispatcher _dispatcher;

        private bool _canActivate;
        private string _activationKeyText;
        private bool _resultIsVisible;
        private bool _isLoaderVisible;
        private ActionCommand _activateCommand;
        private ActionCommand _backCommand;
        private ActionCommand _pasteFromClipboardCommand;
        private ActionCommand _retryCommand;
        private ActionCommand _showSessionsCommand;

        private StateMachine<IState> _stateMachine;
        /// <summary>
        /// Replaced on each Activate and cancelled by Back or Retry. The token is only checked
        /// after the key call returns, so cancelling stops the result state, not the call.
        /// </summary>
        private CancellationTokenSource _cts;
        private RefillReport _refillReport;

        public int CoinsCount
        {
            get { return _coinsCount; }
            set { SetProperty(ref _coinsCount, value); }
        }

        public bool CanActivate
        {
            get => _canActivate;
            set => SetProperty(ref _canActivate, value);
        }

        public string ActivationKeyText
        {
            get => _activationKeyText;
            set { 
                SetProperty(ref _activationKeyText, value);
                // Re-evaluated on every change. The value must not be null, because
                // CheckCanActivate reads its Length.
                CanActivate = CheckCanActivate();
            }
        }

        public RefillReport RefillReport
        {
            get => _refillReport;
            set => SetProperty(ref _refillReport, value);
        }

        public bool InputIsVisible
        {
            get => _inputIsVisible;
            set => SetProperty(ref _inputIsVisible, value);
        }

        public bool ResultIsVisible
        {
            get => _resultIsVisible;
            set => SetProperty(ref _resultIsVisible, value);
        }

        public bool IsLoaderVisible
        {
            get => _isLoaderVisible;
            set => SetProperty(ref _isLoaderVisible, value);
        }


        /// <summary>
        /// Each command is created on first access, and the same instance is returned afterwards.
        /// </summary>
        public ICommand ActivateCommand
            => _activateCommand ?? (_activateCommand = new ActionCommand(Activate));

        public ICommand PasteFromClipboardCommand
            => _pasteFromClipboardCommand ?? (_pasteFromClipboardCommand = new ActionCommand(PasteFromClipboard));

        public ICommand BackCommand
            => _backCommand ?? (_backCommand = new ActionCommand(Back));

        public ICommand RetryCommand
            => _retryCommand ?? (_retryCommand = new ActionCommand(Retry));

        public ICommand ShowSessionsCommand
            => _showSessionsCommand ?? (_showSessionsCommand = new ActionCommand(ShowSessions));

        private void ShowSessions()
        {
            _walletService.ShowSessions();
        }

        public event EventHandler BackToGamesRequested;
        /// <summary>
        /// Starts true so the key input is shown even before any state's Enter handler has run.
        /// </summary>
        private bool _inputIsVisible=true;

        public WalletViewModel(IWalletService walletService, IPaymentKeyActivationService paymentKeyActivationService,
            IRegionManager regionManager, Dispatcher dispatcher)
        {
            _walletService = walletService;
            _paymentKeyActivationService = paymentKeyActivationService;
            _regionManager = regionManager;
            _dispatcher = dispatcher;

            // ShowRequested, raised by the wallet service's ShowView, navigates to this screen.
            _walletService.BalanceChanged += OnBalanceChanged;
            _walletService.ShowRequested += OnShowRequested;


            // Shows the balance already loaded, since the wallet service read it before this
            // subscription existed.
            OnBalanceChanged(_walletService.Balance);


            WaitKeyState waitKeyState = new WaitKeyState();
            waitKeyState.Enter += WaitKeyState_Enter;
            waitKeyState.Exit += WaitKeyState_Exit;

            ActivationState activationState = new ActivationState();
            activationState.Enter += ActivationState_Enter;
            activationState.Exit += ActivationState_Exit;

            ResultState resultState = new ResultState();
            resultState.Enter += ResultState_Enter;
            resultState.Exit += ResultState_Exit;

            _stateMachine = new StateMachine<IState>(new IState[] { waitKeyState, activationState, resultState });
        }

        private void ResultState_Exit()
        {
            ResultIsVisible = false;
        }

        private void ResultState_Enter()
        {
            ResultIsVisible = true;
        }

        private void ActivationState_Exit()
        {
            IsLoaderVisible = false;
        }

        private void ActivationState_Enter()
        {
            IsLoaderVisible = true;
        }

        private void WaitKeyState_Exit()
        {
            InputIsVisible = false;
        }

        private void WaitKeyState_Enter()
        {
            InputIsVisible = true;
        }


        private void OnShowRequested()
        {
            // Clears any earlier key so the screen opens empty, which also sets CanActivate to
            // false.
            ActivationKeyText = "";
            _regionManager.RequestNavigate("LauncherContent", "WalletView");
        }

        private void OnBalanceChanged(decimal balance)
        {
            // The wallet can raise BalanceChanged from the worker thread used by Activation, so
            // the bound property is set on the UI dispatcher. Math.Round on a decimal rounds
            // halves to even, so 2.5 shows as 2 and 3.5 shows as 4.
            _dispatcher.BeginInvoke(() =>
            {
                CoinsCount = (int)Math.Round(balance);
            });
        }

        private void Activate()
        {
            // The loader shows at once. A fresh token source is made before the worker starts, so
            // Activation reads this activation's token.
            _stateMachine.ChangeState<ActivationState>();

            _cts = new CancellationTokenSource();

            Task.Run(Activation);
        }

        private async void Activation()
        {
            var token = _cts.Token;
            // The upper-cased key is written back, so the view and the report show the key as it
            // was sent.
            ActivationKeyText = ActivationKeyText.ToUpper();
            string key = ActivationKeyText;

            try
            {
                // Any exception from the API or wallet call lands in the catch below and is
                // reported as RerunFailed.
                await Task.Run(() =>
                {
                    // Call synchronous method to activate balance key
                    ActivateBalanceKey(key);
                });
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Wallet: key activation failed.");
                RefillReport = new RefillReport().WithKey(key).WithStatus(RefillReportStatus.RerunFailed);
            }

            // A key the server took is credited all the same; the result is shown only if the user
            // has not gone back or retried meanwhile.
            if (!token.IsCancellationRequested)
                _stateMachine.ChangeState<ResultState>();
        }

        private void ActivateBalanceKey(string key)
        {
            var result = _paymentKeyActivationService.ActivateKey(key);
            // Success is the only case that changes the balance. An invalid key, too many
            // activations and network errors all report RerunFailed, and KeyNotFound reports
            // NotFound. Any other type leaves RefillReport as it was.
            switch (result.ResultType)
            {
                case ApiSeldaBex.Entities.KeyActivationResults.Enums.KeyActivationResultType.Success:
                    _walletService.ChangeBalance((decimal)result.Amount);
                    // The report uses the current key text field, which Activation set to the
                    // upper-cased key.
                    RefillReport = new RefillReport().WithKey(_activationKeyText).WithStatusSuccess(result.Amount);
                    break;

                case ApiSeldaBex.Entities.KeyActivationResults.Enums.KeyActivationResultType.InvalideKey:
                    RefillReport = new RefillReport().WithKey(_activationKeyText).WithStatus(RefillReportStatus.RerunFailed);
                    break;

                case ApiSeldaBex.Entities.KeyActivationResults.Enums.KeyActivationResultType.MaxActivationsReached:
                    RefillReport = new RefillReport().WithKey(_activationKeyText).WithStatus(RefillReportStatus.RerunFailed);
                    break;

                case ApiSeldaBex.Entities.KeyActivationResults.Enums.KeyActivationResultType.NetworkError:
                    RefillReport = new RefillReport().WithKey(_activationKeyText).WithStatus(RefillReportStatus.RerunFailed);
                    break;

                case ApiSeldaBex.Entities.KeyActivationResults.Enums.KeyActivationResultType.KeyNotFound:
                    RefillReport = new RefillReport().WithKey(_activationKeyText).WithStatus(RefillReportStatus.NotFound);
                    break;

                default:
                    break;
            }
        }

        private void PasteFromClipboard()
        {
            // Going through the property re-checks the length, so a pasted key of 19 or more
            // characters enables activation at once.
            ActivationKeyText = Clipboard.GetText();
        }

        private void Back()
        {
            // Cancelling keeps a late result from switching the screen away from the key input;
            // the request itself still completes.
            _cts?.Cancel();
            _stateMachine.ChangeState<WaitKeyState>();
            ActivationKeyText = "";

            // Listeners get this view model as the sender and null event data.
            BackToGamesRequested?.Invoke(this, null);
        }

        private bool CheckCanActivate()
        {
            // For example, a 19-character key such as XXXX-XXXX-XXXX-XXXX passes, while one
            // character fewer keeps activation disabled.
            return _activationKeyText.Length >= 19;
        }

        private void Retry()
        {
            // Same reset as Back, but it stays on the wallet screen so another key can be entered.
            _cts?.Cancel();
            _stateMachine.ChangeState<WaitKeyState>();
            ActivationKeyText = "";
        }
    }
}
