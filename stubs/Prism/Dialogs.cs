// A small stand-in for the Prism library (not served by any registry here), written from the project's callers.
using System;
using System.Collections.Generic;

namespace Prism.Services.Dialogs
{
    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public interface IDialogParameters
    {
        void Add(string key, object value);
        T GetValue<T>(string key);
        bool ContainsKey(string key);
    }

    public class DialogParameters : IDialogParameters
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        /// <summary>
        /// Add with a key already present replaces its value here, so GetValue sees only the last
        /// one; Prism's parameters keep every added entry, duplicates included.
        /// </summary>
        public void Add(string key, object value) => _values[key] = value;
        public T GetValue<T>(string key) => _values.TryGetValue(key, out var v) && v is T t ? t : default;
        public bool ContainsKey(string key) => _values.ContainsKey(key);
    }

    public enum ButtonResult { None = 0, OK = 1, Cancel = 2, Abort = 3, Retry = 4, Ignore = 5, Yes = 6, No = 7 }

    public interface IDialogResult
    {
        ButtonResult Result { get; }
        IDialogParameters Parameters { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult() : this(ButtonResult.None) { }
        public DialogResult(ButtonResult result) : this(result, new DialogParameters()) { }
        public DialogResult(ButtonResult result, IDialogParameters parameters) { Result = result; Parameters = parameters; }
        public ButtonResult Result { get; }
        public IDialogParameters Parameters { get; }
    }

    public interface IDialogAware
    {
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
        string Title { get; }
        event Action<IDialogResult> RequestClose;
    }
}
