using Prism.Commands;
using Prism.Mvvm;
using System;

namespace SeldaBex.Modules.Authorizaton.ViewModels.Stages
{
    /// <summary>
    /// Определяет базовое поведение для стадии регистрации.
    /// </summary>
    public abstract class AuthStageViewModelBase : BindableBase
    {
        private bool _isBusy;
        private DelegateCommand _returnCommand;

        /// <summary>
        /// Выполняется ли сейчас на стадии действие.
        /// </summary>
        public virtual bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }


        /// <summary>
        /// Событие перехода на следующую страницу.
        /// </summary>
        public event  EventHandler Continue;

        /// <summary>
        /// Событие перехода на предыдущую страницу.
        /// </summary>
        public event EventHandler Return;

        /// <summary>
        /// Команда-прокси возврата к предыдущей стадии.
        /// </summary>
        public DelegateCommand ReturnCommand => _returnCommand ?? (_returnCommand = new DelegateCommand(RaiseReturn));

        /// <summary>
        /// Вызывает событие перехода на следующую стадию.
        /// </summary>
        protected void RaiseContinue()
        {
            // With no subscriber nothing happens, so a stage that has not been attached to a
            // parent cannot advance.
            Continue?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Вызывает событие перехода на предыдущую стадию.
        /// </summary>
        protected void RaiseReturn()
        {
            Return?.Invoke(this, EventArgs.Empty);
        }
    }
}
