/*
 * Switches the authorization screen between two stage view models and reports success to the
 * authorization service. It starts on the phone login stage and moves to the code confirmation
 * stage when login raises Continue. It goes back to login when confirmation raises Return, and
 * calls RaiseComplete when confirmation raises Continue.
 */
using SeldaBex.Modules.Authorizaton.ViewModels.Stages;
using LauncherCoreLibrary.Services;
using Prism.Mvvm;

namespace SeldaBex.Modules.Authorizaton.ViewModels
{
    /// <summary>
    /// Модель представления авторизации.
    /// </summary>
    public class AuthorizationViewModel : BindableBase
    {
        private AuthStageViewModelBase _currentVM;
        private readonly IAuthorizationService _authService;
        private readonly LoginViewModel _signInViewModel;
        private readonly ConfirmCodeViewModel _confirmCodeViewModel;

        /// <summary>
        /// Текущая модель стадии регистрации.
        /// </summary>
        public AuthStageViewModelBase CurrentViewModel
        {
            get => _currentVM;
            set => SetProperty(ref _currentVM, value);
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="AuthorizationViewModel"/>.
        /// </summary>
        public AuthorizationViewModel(IAuthorizationService authService, LoginViewModel signInViewModel, ConfirmCodeViewModel confirmCodeViewModel)
        {
            _authService = authService;
            _signInViewModel = signInViewModel;
            _confirmCodeViewModel = confirmCodeViewModel;
            CurrentViewModel = _signInViewModel;

            // The stage instances are injected once and reused, so returning to login shows the
            // same object with whatever phone number it already held.
            _signInViewModel.Continue += (s, e) => CurrentViewModel = _confirmCodeViewModel;
            _confirmCodeViewModel.Continue += (s, e) => Continue();
            _confirmCodeViewModel.Return += (s, e) => CurrentViewModel = _signInViewModel;
        }

        private void Continue()
        {
            _authService.RaiseComplete();
        }
    }
}
