using System;
using System.Threading.Tasks;
using ApiSeldaBex.Entities;
using ApiSeldaBex.Entities.Responses;
using LauncherCoreLibrary.Services;
using Prism.Regions;
using RestSharp;

namespace SeldaBex.Modules.Authorizaton.Services
{
    /// <summary>
    /// Signs the user in: a saved token the server accepts, or any saved token while the server
    /// cannot be reached, completes at once; otherwise the sign-in screen is shown. A DeviceBlocked
    /// answer sets IsBlocked.
    /// </summary>
    public class AuthorizationService : IAuthorizationService
    {
        private const string TokenKey = "token";
        private readonly IApiService _apiService;
        private readonly ISaverLoader _saverLoader;
        private readonly IDeviceInfoService _deviceInfoService;
        private readonly IRegionManager _regionManager;
        private string _phone;
        private string _token;

        public event EventHandler<string> Completed;

        public bool IsBlocked { get; private set; }

        public AuthorizationService(IApiService apiService, ISaverLoader saverLoader, IDeviceInfoService deviceInfoService, IRegionManager regionManager)
        {
            _apiService = apiService;
            _saverLoader = saverLoader;
            _deviceInfoService = deviceInfoService;
            _regionManager = regionManager;
        }

        /// <summary>
        /// Runs off the calling thread; a null answer to the token check means the server cannot be
        /// reached, and the saved token is kept for offline mode.
        /// </summary>
        public void BeginAuthorize()
        {
            Task.Run(() =>
            {
                _token = _saverLoader.GetKeyValue(TokenKey);
                if (!string.IsNullOrEmpty(_token))
                {
                    _apiService.SetAuthToken(_token);
                    var response = Check(_apiService.SendAuthGet("auth/check"));
                    if (response == null || response.Success || IsBlocked)
                    {
                        RaiseComplete();
                        return;
                    }
                }
                _regionManager.RequestNavigate("Main", "AuthorizationView");
            });
        }

        public void RaiseComplete()
        {
            Completed?.Invoke(this, _token);
        }

        public AuthResponse Login(string phone)
        {
            _phone = phone;
            return Check(_apiService.SendAuthGet("auth/login", new QueryParameter("phone", phone)));
        }

        public AuthResponse RegisterDevice(string deviceId)
        {
            var deviceInfo = new DeviceInfo
            {
                Name = _deviceInfoService.GetDeviceName(),
                CPU = _deviceInfoService.GetProcessorName(),
                GPU = _deviceInfoService.GetGraphicDeviceName(),
                MemorySize = _deviceInfoService.GetMemSize(),
                OperationSystem = _deviceInfoService.GetOperSystem(),
                DeviceUnicId = deviceId
            };
            return Check(_apiService.SendAuthPost("auth/device", deviceInfo));
        }

        /// <summary>
        /// On success the server sets the token as cookie "j"; it is saved for the next start.
        /// </summary>
        public AuthResponse ConfirmRegisterDevice(string code)
        {
            var response = Check(_apiService.SendAuthGet("auth/confirm", new QueryParameter("phone", _phone), new QueryParameter("code", code)));
            if (response != null && response.Success)
            {
                _token = _apiService.GetCookie("j");
                _saverLoader.SetKeyValue(TokenKey, _token);
            }
            return response;
        }

        private AuthResponse Check(AuthResponse response)
        {
            if (response?.ErrorType == AuthErrorType.DeviceBlocked)
                IsBlocked = true;
            return response;
        }
    }
}
