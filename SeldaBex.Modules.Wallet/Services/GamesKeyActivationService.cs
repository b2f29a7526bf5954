/*
 * Activates a game key through the API service and turns the reply into a KeyActivationBase for
 * the caller. On success the application is restarted before the result is returned, and the
 * result carries the key and the game's name. On failure it carries the key, the server's error
 * message and a KeyNotFound type.
 */
using LauncherCoreLibrary.Services;
using SeldaBex.Modules.Wallet.Services;
using LauncherCoreLibrary.Services.Wallet;
using ApiSeldaBex.Entities.KeyActivationResults.Enums;
using ApiSeldaBex.Entities.KeyActivationResults.Abstractions;
using ApiSeldaBex.Entities.Responses;
using ApiSeldaBex.Entities.KeyActivationResults;

namespace SeldaBex.Modules.Wallet.Services
{
    public class GamesKeyActivationService : IGamesKeyActivationService
    {
        private readonly IStoreService _storeService;
        private readonly IGameUpdaterService _gameUpdaterService;
        private readonly IApiService _apiService;
        private RestartService _restartService;

        public GamesKeyActivationService(IStoreService storeService,
            IGameUpdaterService gameUpdaterService,
            IApiService apiService,
            RestartService restartService)
        {
            _storeService = storeService;
            _gameUpdaterService = gameUpdaterService;
            _apiService = apiService;
            _restartService = restartService;
        }

        public KeyActivationBase ActivateKey(string key)
        {
            var resultActivateKey = _apiService.ActivateGameKey(key);

            // Restart runs before the result is built; if it fails it only logs, and the success
            // result is still returned. ResultType is not set on this path, so it keeps its
            // default value.
            if (resultActivateKey.Success)
            {
                _restartService.Restart();

                return new KeyActivationBase()
                {
                    Key = key,
                    Title = resultActivateKey.GameInfo.Name
                };
                
            }
            else
            {
                return new KeyActivationBase()
                {
                    ErrorMessage = resultActivateKey.ErrorMessage,
                    Key = key,
                    ResultType = KeyActivationResultType.KeyNotFound
                };
            }
        }
    }
}
