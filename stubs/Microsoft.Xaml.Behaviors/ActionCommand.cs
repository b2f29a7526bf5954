// A small stand-in for the Microsoft.Xaml.Behaviors.Wpf package (not served by any registry here), written from the project's callers.
using System;
using System.Windows.Input;

namespace Microsoft.Xaml.Behaviors.Core
{
    /// <summary>A command that runs the given action and can always execute.</summary>
    public sealed class ActionCommand : ICommand
    {
        private readonly Action _action;

        public ActionCommand(Action action) { _action = action ?? throw new ArgumentNullException(nameof(action)); }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _action();
    }
}
