/*
 * Handles the phone-login stage: it normalizes typed input to ten digits without the country
 * prefix and enables sending only for exactly ten digits. Sending runs login and then device
 * registration in sequence on a background task. Only when both calls succeed does it raise
 * Continue; a failure sets an Error, and a null reply is treated as an unreachable server. IsBusy
 * is overridden so each change re-evaluates whether the send command can run, and editing the
 * number clears the shown error.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ApiSeldaBex.Entities.Responses;
using SeldaBex.Modules.Authorizaton.ViewModels.Errors;
using LauncherCoreLibrary.Services;
using Prism.Commands;

namespace SeldaBex.Modules.Authorizaton.ViewModels.Stages
{
    /// <summary>
    /// Определяет поведение для стадии входа по номеру телефоа.
    /// </summary>
    public class LoginViewModel : AuthStageViewModelBase
    {
        private string _phoneNumber;
        private DelegateCommand _goToSiteCommand;
        private Error _error;
        private DelegateCommand _sendCodeCommand;
        private Task _loginTask;
        private readonly IAuthorizationService _authService;
        private readonly IDeviceInfoService _deviceInfoService;

        /// <summary>
        /// Команда перехода на сайт.
        /// </summary>
        public ICommand GoToSiteCommand => _goToSiteCommand ?? (_goToSiteCommand = new DelegateCommand(GoToSite));

        /// <summary>
        /// Команда отправки сообщения с кодом авторизации.
        /// </summary>
        public ICommand SendCodeCommand => _sendCodeCommand ?? (_sendCodeCommand = new DelegateCommand(SendCode, CanSendCode));

        /// <inheritdoc/>
        public override bool IsBusy
        {
            get => base.IsBusy;
            set
            {
                base.IsBusy = value;
                // Refreshing CanExecute here is what re-enables the send button once the finally
                // block in Login sets IsBusy back to false.
                _sendCodeCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Номер телефона.
        /// </summary>
        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                if (value == _phoneNumber)
                    return;
                // Keeps digits only, e.g. "+7 (912) 345-67-89" becomes "79123456789"; null is
                // treated as empty.
                string newPhoneNumber = new string((value ?? "").Where(char.IsDigit).ToArray());
                // An eleven-digit value starting with 8 or 7 loses that first digit, so
                // "79123456789" becomes "9123456789".
                if (newPhoneNumber.Length == 11)
                {
                    if (newPhoneNumber.StartsWith("8") || newPhoneNumber.StartsWith("7"))
                    {
                        newPhoneNumber = newPhoneNumber.Substring(1);
                    }
                }
                // A lone 8 or 7 is dropped, so typing a country prefix first leaves the field
                // empty instead of starting the ten-digit number with it.
                if(newPhoneNumber.Length == 1)
                {
                    if(newPhoneNumber == "8" || newPhoneNumber == "7")
                    {
                        newPhoneNumber = "";
                    }
                }
                // Longer input is cut to its first ten digits; a twelve-digit value is not
                // prefix-stripped, so "791234567890" becomes "7912345678".
                if (newPhoneNumber.Length > 10)
                {
                    newPhoneNumber = newPhoneNumber.Substring(0, 10);
                }
                SetProperty(ref _phoneNumber, newPhoneNumber);
                _sendCodeCommand.RaiseCanExecuteChanged();
                Error = null;
            }
        }

        /// <summary>
        /// Возникшая ошибка.
        /// </summary>
        public Error Error
        {
            get => _error;
            set => SetProperty(ref _error, value);
        }

        /// <summary>
        /// Создает экземпляр класса <see cref="LoginViewModel"/>.
        /// </summary>
        public LoginViewModel(IAuthorizationService authService, IDeviceInfoService deviceInfoService)
        {
            _authService = authService;
            _deviceInfoService = deviceInfoService;
        }

        private void GoToSite()
        {
            Process.Start(new ProcessStartInfo()
            {
                FileName = "https://landing.example",
                UseShellExecute = true
            });
        }

        private void SendCode()
        {
            IsBusy = true;
            _loginTask = Task.Run(Login);
        }

        private async Task Login()
        {
            try
            {
                // The stored number has no country prefix, so 7 is prepended, e.g. "9123456789" is
                // sent as "79123456789".
                string phone = "7" + _phoneNumber;
                AuthResponse authResponse = await Task.Run(() => _authService.Login(phone));
                if (authResponse == null ||! authResponse.Success)
                {
                    // A null response is reported as ServerUnavailableError.
                    SetError(authResponse ?? new AuthResponse(AuthErrorType.ServerUnavailableError));
                    return;
                }

                // Device registration runs only after login succeeds; if it fails, the stage stops
                // before Continue and uses the same error mapping.
                authResponse = await Task.Run(() => _authService.RegisterDevice(_deviceInfoService.GetDeviceUniqueIdentifier()));
                if (authResponse == null || !authResponse.Success)
                {
                    SetError(authResponse ?? new AuthResponse(AuthErrorType.ServerUnavailableError));
                    return;
                }

                RaiseContinue();
            }
            catch (Exception ex)
            {
                Error = new Error(ex.Message);
            }
            finally
            {
                _loginTask = null;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sending is allowed only when idle and the stored number has exactly ten characters,
        /// which the PhoneNumber setter keeps to digits only.
        /// </summary>
        private bool CanSendCode()
        {
            if (IsBusy)
                return false;
            if (string.IsNullOrEmpty(_phoneNumber))
                return false;
            return _phoneNumber.Length == 10;
        }

        /// <summary>
        /// Maps each known error type to its Error subclass. UnknownUser shares UnknownPhoneError,
        /// DeviceAlreadyRegistered shares DeviceForbiddenError, and a server-unavailable reply gets
        /// a retry message.
        /// </summary>
        private void SetError(AuthResponse response)
        {

            switch (response.ErrorType)
            {
                case AuthErrorType.UnknownPhone:
                    Error = new UnknownPhoneError();
                    break;
                case AuthErrorType.DeviceBlocked:
                    Error = new DeviceForbiddenError();
                    break;
                case AuthErrorType.InvalideCode:
                    Error = new InvalideCodeError();
                    break;
                case AuthErrorType.UnknownUser:
                    Error = new UnknownPhoneError();
                    break;
                case AuthErrorType.DeviceAlreadyRegistered:
                    Error = new DeviceForbiddenError();
                    break;
                case AuthErrorType.ServerUnavailableError:
                    Error = new Error("The server cannot be reached. Try again later.");
                    break;
            }
        }
    }
}
