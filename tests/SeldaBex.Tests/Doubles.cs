using System;
using System.Collections.Generic;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace SeldaBex.Tests
{
    /// <summary>
    /// Stands for the WPF dialog service: records each dialog asked for and answers with Answer.
    /// </summary>
    internal sealed class RecordingDialogService : IDialogService
    {
        public List<string> Shown { get; } = new List<string>();
        public ButtonResult Answer { get; set; } = ButtonResult.None;

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            Shown.Add(name);
            callback?.Invoke(new DialogResult(Answer));
        }
    }

    /// <summary>
    /// Stands for the WPF region manager: records each navigation and reports it done.
    /// </summary>
    internal sealed class RecordingRegionManager : IRegionManager
    {
        public List<(string Region, string View)> Navigations { get; } = new List<(string, string)>();

        public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null);

        public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback)
        {
            lock (Navigations)
                Navigations.Add((regionName, source));
            navigationCallback?.Invoke(new NavigationResult(new NavigationContext(regionName, source), true));
        }
    }
}
