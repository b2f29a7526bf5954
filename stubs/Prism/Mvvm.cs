// A small stand-in for the Prism library (not served by any registry here), written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>View -> view model: registered pairs first, else X.Views.NameView / X.Views.Name -> X.ViewModels.NameViewModel.</summary>
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<Type, Type> Registered = new Dictionary<Type, Type>();

        public static void Register(Type view, Type viewModel)
        {
            lock (Registered) Registered[view] = viewModel;
        }

        public static Type GetViewModelType(Type view)
        {
            if (view == null) return null;
            lock (Registered)
                if (Registered.TryGetValue(view, out var vm)) return vm;
            var name = view.FullName;
            if (name == null || !name.Contains(".Views.")) return null;
            name = name.Replace(".Views.", ".ViewModels.");
            name += name.EndsWith("View", StringComparison.Ordinal) ? "Model" : "ViewModel";
            return view.Assembly.GetType(name);
        }
    }
}
