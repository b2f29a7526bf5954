/*
 * Drives the confirmation-code stage: entering the fourth digit locks input and starts a
 * background request that sends the digits to the authorization service. A successful reply raises
 * Continue and leaves input locked, while a failed reply or exception becomes an Error object and
 * resets the code and input so the user can retry. IsBusy blocks a second request while one is
 * running. Back returns to the previous stage, and GoToDevices opens the account devices page in
 * the default handler.
 */
using ApiSeldaBex.Entities.Responses;
using SeldaBex.Modules.Authorizaton.ViewModels.Errors;
using LauncherCoreLibrary.Services;
using Prism.Commands;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SeldaBex.Modules.Authorizaton.ViewModels.Stages
{
    /// <summary>
    /// Определяет поведение для стадии регистрации, на которой подтверждается код регистрации.
    /// </summary>
    public class ConfirmCodeViewModel : AuthStageViewModelBase
    {
        /// <summary>
        /// Number of digits that triggers confirmation; non-digit characters in Code are not
        /// counted.
        /// </summary>
        private const int CODE_LENGHT = 4;
        private DelegateCommand _confirmCodeCommand;
        private string _code = "";
        private DelegateCommand _backCommand;
        private Task _confirmTask;
        private Error _error;
        private bool _canWriteCode = true;
        private bool _isInstructionVisible = true;
        private readonly IAuthorizationService _authService;
        private DelegateCommand _goToDevicesCommand;


        /// <summary>
        /// Код.
        /// </summary>
        public string Code
        {
            get => _code;
            set
            {
                if(value == _code)
                    return;
                SetProperty(ref _code, value);

                // Only digits are counted, so "12-3" waits and "12-34" confirms, and a null Code
                // never triggers. Because the early return above skips equal values, setting the
                // same string again does not send it twice.
                if (_code != null && _code.Count(char.IsDigit) == CODE_LENGHT)
                {
                    CanWriteCode = false;
                    ConfirmCode();
                }
            }
        }

        /// <summary>
        /// Ошибка.
        /// </summary>
        public Error Error
        {
            get => _error;
            set => SetProperty(ref _error, value);
        }

        /// <summary>
        /// Можно ли вводить код.
        /// </summary>
        public bool CanWriteCode
        {
            get => _canWriteCode;
            set => SetProperty(ref _canWriteCode, value);
        }

        /// <summary>
        /// Отображена ли инструкция.
        /// </summary>
        public bool IsInstructionVisible
        {
            get => _isInstructionVisible;
            set => SetProperty(ref _isInstructionVisible, value);
        }

        /// <summary>
        /// Команда перехода к списку устройств.
        /// </summary>
        public ICommand GoToDevicesCommand => _goToDevicesCommand ?? (_goToDevicesCommand = new DelegateCommand(GoToDevices));

        /// <summary>
        /// Команда возврата.
        /// </summary>
        public ICommand BackCommand => _backCommand ?? (_backCommand = new DelegateCommand(Back));

        /// <summary>
        /// Создает экземпляр класса <see cref="ConfirmCodeViewModel"/>.
        /// </summary>
        public ConfirmCodeViewModel(IAuthorizationService authService)
        {
            _authService = authService;
        }

        /// <summary>
        /// Returns without starting anything if a request is already running, so another four-digit
        /// value during a pending request is ignored.
        /// </summary>
        private void ConfirmCode()
        {
            if(IsBusy)
                return;
            IsBusy = true;
            _confirmTask = Task.Run(ConfirmCodeAsync);
            _confirmCodeCommand?.RaiseCanExecuteChanged();
        }

        private async Task ConfirmCodeAsync()
        {
            try
            {
                // Strips separators, e.g. "1 2-3 4" becomes "1234", before sending.
                string codeStr = string.Join("", Code.Where(char.IsDigit));
                AuthResponse response = await Task.Run(() => _authService.ConfirmRegisterDevice(codeStr));

                if (response != null && response.Success)
                {
                    // Reset is skipped on success, so CanWriteCode stays false and the entered
                    // code stays shown while the parent moves to the next stage.
                    RaiseContinue();
                    return;
                }
                if (response != null && !response.Success)
                {
                    SetError(response);
                }
                else
                {
                    Error = new Error("Network error during device confirmation.");
                }
                // Reset runs while IsBusy is still true; the empty Code it sets has no digits, so
                // it cannot start another confirmation.
                Reset();
            }
            catch (Exception ex)
            {
                Error = new Error(ex.Message);
                Reset();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Error types not listed here show a general message.
        /// </summary>
        private void SetError(AuthResponse response)
        {
            // UnknownUser is shown as UnknownPhoneError and DeviceAlreadyRegistered as
            // DeviceForbiddenError, so the view cannot tell the two members of each pair apart.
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
                default:
                    Error = new Error("Device confirmation failed.");
                    break;
            }
        }

        private void Reset()
        {
            _confirmTask = null;
            Code = "";
            CanWriteCode = true;
            _confirmCodeCommand?.RaiseCanExecuteChanged();
        }

        private void Back()
        {
            RaiseReturn();
        }

        private void GoToDevices()
        {
            // Opens the address through the shell, so the system's default handler for the link is
            // used instead of a named program.
            Process.Start(new ProcessStartInfo()
            {
                FileName = "https://account.example/devices",
                UseShellExecute = true
            });
        }
    }
}
