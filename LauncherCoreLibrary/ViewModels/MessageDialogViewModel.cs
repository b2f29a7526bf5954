/*
 * Backs the generic question dialog. OnDialogOpened copies the title, message and button style
 * from the parameters, and CloseCommand turns the pressed button's name into a ButtonResult and
 * asks the dialog service to close with it.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace LauncherCoreLibrary.ViewModels
{
    /// <summary>
    /// A question with OK/Cancel or Yes/No buttons, closed with the chosen answer.
    /// </summary>
    public class MessageDialogViewModel : BindableBase, IDialogAware
    {
        private string _title;
        private string _message;
        private bool _isYesNo;

        public string Title { get => _title; private set => SetProperty(ref _title, value); }
        public string Message { get => _message; private set => SetProperty(ref _message, value); }
        public bool IsYesNo { get => _isYesNo; private set => SetProperty(ref _isYesNo, value); }

        public DelegateCommand<string> CloseCommand { get; }

        public event Action<IDialogResult> RequestClose;

        public MessageDialogViewModel()
        {
            // The command parameter must be a ButtonResult name such as "Yes" or "OK"; any other
            // text makes Enum.Parse throw.
            CloseCommand = new DelegateCommand<string>(answer =>
                RequestClose?.Invoke(new DialogResult(Enum.Parse<ButtonResult>(answer))));
        }

        /// <summary>
        /// Closing is never refused.
        /// </summary>
        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            Title = parameters.GetValue<string>("title");
            Message = parameters.GetValue<string>("message");
            IsYesNo = parameters.GetValue<bool>("yesNo");
        }
    }
}
