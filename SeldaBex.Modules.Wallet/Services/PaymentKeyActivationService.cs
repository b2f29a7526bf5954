/*
 * Handles payment keys that add coins to the wallet. On each authorization Completed event it asks
 * the API for a welcome key and, if the result is a success, credits the wallet with the returned
 * amount. ActivateKey only forwards the key and the whole-coin balance to the API and returns the
 * result unchanged, leaving any crediting to the caller.
 */
using WalletServices = LauncherCoreLibrary.Services.Wallet;
using SeldaBex.Modules.Wallet.Services;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Wallet;
using Serilog;
using ApiSeldaBex.Entities.KeyActivationResults;
using ApiSeldaBex.Entities.KeyActivationResults.Abstractions;
using ApiSeldaBex.Entities.KeyActivationResults.Enums;

namespace SeldaBex.Modules.Wallet.Services
{
    public class PaymentKeyActivationService : IPaymentKeyActivationService
    {
        private readonly IAuthorizationService _authorizationService;
        private readonly IApiService _apiService;
        private readonly IWalletService _walletService;


        public PaymentKeyActivationService(IAuthorizationService authorizationService, IApiService apiService, IWalletService walletService)
        {
            _authorizationService = authorizationService;
            _apiService = apiService;
            _walletService = walletService;
            _authorizationService.Completed += OnAuthorized;
        }

        

        private void OnAuthorized(object sender, string e)
        {
            ActivateWelcome();
        }


        public KeyActivationBase ActivateKey(string key)
        {
            return _apiService.ActivateKey(key,_walletService.BalanceShort);
        }

        private void ActivateWelcome()
        {
            var result = 
                _apiService.ActivateWelcomeKey();

            // A null result or any non-success type leaves the balance untouched.
            if (result != null && result.ResultType == KeyActivationResultType.Success)
            {
                _walletService.ChangeBalance((decimal)result.Amount);
            }
            else
            {
                return;
            }
        }
    }
}
