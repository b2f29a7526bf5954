// A small stand-in for the Prism library (not served by any registry here), written from the project's callers.
using System;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        private EventHandler _canExecuteChanged;
        private SynchronizationContext _context;

        /// <summary>
        /// WPF subscribes on the UI thread and updates IsEnabled from the handler, which only that
        /// thread may do: a raise from another thread is posted back there.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { _context ??= SynchronizationContext.Current; _canExecuteChanged += value; }
            remove => _canExecuteChanged -= value;
        }

        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);

        public void RaiseCanExecuteChanged()
        {
            var handler = _canExecuteChanged;
            if (handler == null) return;
            if (_context == null || _context == SynchronizationContext.Current) handler(this, EventArgs.Empty);
            else _context.Post(_ => handler(this, EventArgs.Empty), null);
        }
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute) : this(execute, null) { }
        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute == null || _canExecute();
        public override void Execute(object parameter) => _execute();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute) : this(execute, null) { }
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter is T t ? t : default);
        public override void Execute(object parameter) => _execute(parameter is T t ? t : default);
    }
}
