// A small stand-in for the Prism library (not served by any registry here), written from the project's callers.
// WPF side: RegionManager, ViewModelLocator, DialogService (compile anywhere, run on Windows only).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Regions
{
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static string GetRegionName(DependencyObject element) => (string)element.GetValue(RegionNameProperty);
        public static void SetRegionName(DependencyObject element, string value) => element.SetValue(RegionNameProperty, value);

        private static readonly Dictionary<string, WeakReference<ContentControl>> Regions = new Dictionary<string, WeakReference<ContentControl>>();

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ContentControl control && e.NewValue is string name)
                lock (Regions) Regions[name] = new WeakReference<ContentControl>(control);
        }

        private readonly IContainerProvider _container;
        private readonly Dictionary<(string, string), object> _views = new Dictionary<(string, string), object>();

        public RegionManager(IContainerProvider container) => _container = container;

        public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null);

        public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(() => RequestNavigate(regionName, source, navigationCallback));
                return;
            }
            var context = new NavigationContext(regionName, source);
            NavigationResult result;
            try
            {
                Navigate(context);
                result = new NavigationResult(context, true);
            }
            catch (Exception ex)
            {
                result = new NavigationResult(context, ex);
                if (navigationCallback == null) Debug.WriteLine($"Navigation to '{source}' in region '{regionName}' failed: {ex}");
            }
            navigationCallback?.Invoke(result);
        }

        private void Navigate(NavigationContext context)
        {
            ContentControl region = null;
            lock (Regions)
                if (!Regions.TryGetValue(context.RegionName, out var weak) || !weak.TryGetTarget(out region))
                    throw new InvalidOperationException($"Region '{context.RegionName}' was not found.");

            var key = (context.RegionName, context.Uri);
            // One view per region and name is kept for the manager's lifetime and reused on every
            // visit; IsNavigationTarget is never asked here, whereas Prism asks existing views
            // through it whether to reuse one or create a new view.
            if (!_views.TryGetValue(key, out var view))
                _views[key] = view = CreateView(_container, context.Uri);

            NavigationAware(region.Content)?.OnNavigatedFrom(context);
            region.Content = view;
            NavigationAware(view)?.OnNavigatedTo(context);
        }

        /// <summary>The view registered under the name, given its view model unless it wired its own.</summary>
        internal static object CreateView(IContainerProvider container, string name)
        {
            var view = container.Resolve(typeof(object), name);
            // Unity builds a bare object for a name nobody registered.
            if (view == null || view.GetType() == typeof(object))
                throw new InvalidOperationException($"No view is registered as '{name}'.");
            if (view is FrameworkElement fe && fe.DataContext == null)
            {
                var vmType = ViewModelLocationProvider.GetViewModelType(view.GetType());
                if (vmType != null) fe.DataContext = container.Resolve(vmType);
            }
            return view;
        }

        private static INavigationAware NavigationAware(object view)
            => (view as FrameworkElement)?.DataContext as INavigationAware ?? view as INavigationAware;
    }
}

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, OnAutoWireChanged));

        public static bool GetAutoWireViewModel(DependencyObject element) => (bool)element.GetValue(AutoWireViewModelProperty);
        public static void SetAutoWireViewModel(DependencyObject element, bool value) => element.SetValue(AutoWireViewModelProperty, value);

        private static void OnAutoWireChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement fe && e.NewValue is true)
            {
                var vmType = ViewModelLocationProvider.GetViewModelType(fe.GetType());
                if (vmType != null) fe.DataContext = ContainerLocator.Container.Resolve(vmType);
            }
        }
    }
}

namespace Prism.Services.Dialogs
{
    public class DialogService : IDialogService
    {
        private readonly IContainerProvider _container;

        public DialogService(IContainerProvider container) => _container = container;

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(() => ShowDialog(name, parameters, callback));
                return;
            }
            var view = Prism.Regions.RegionManager.CreateView(_container, name);
            // A view or view model without IDialogAware is let through here: the dialog opens
            // untitled and reports ButtonResult.None, whereas Prism throws when the dialog's view
            // model does not implement IDialogAware.
            var aware = (view as FrameworkElement)?.DataContext as IDialogAware ?? view as IDialogAware;
            // Opened first, so that the window takes the title the parameters give.
            aware?.OnDialogOpened(parameters ?? new DialogParameters());

            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Title = aware?.Title,
                Content = view,
            };
            var main = Application.Current?.MainWindow;
            // A window can own others only once it has been shown.
            if (main != null && main.IsLoaded) window.Owner = main;

            IDialogResult result = null;
            // Any RequestClose closes the window at once, and a close from the title bar is never
            // checked: CanCloseDialog is not called in this stub, whereas Prism's dialog window
            // asks it on closing and stays open when it returns false.
            Action<IDialogResult> onRequestClose = r => { result = r; window.Close(); };
            if (aware != null) aware.RequestClose += onRequestClose;

            window.ShowDialog();
            if (aware != null) aware.RequestClose -= onRequestClose;
            aware?.OnDialogClosed();
            callback?.Invoke(result ?? new DialogResult(ButtonResult.None));
        }
    }
}
