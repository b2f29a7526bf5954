/*
 * Shows the game updater's queue of update procedures and refreshes bindings when the updater
 * reports a change. The constructor subscribes to UpdatesQueueChanged and reads the current queue,
 * and each event reads it again.
 */
using LauncherCoreLibrary.Entities;
using LauncherCoreLibrary.Services;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SeldaBex.Modules.Downloads.ViewModels
{
    public class DownloadsViewModel : BindableBase
    {
        private readonly IGameUpdaterService _updaterService;

        private IEnumerable<UpdateProcedure> _downloads;

        /// <summary>
        /// Each read copies the stored sequence into a new collection, so the view gets a fresh
        /// one.
        /// </summary>
        public ObservableCollection<UpdateProcedure> Downloads => new ObservableCollection<UpdateProcedure>(_downloads);

        public bool HasDownloads => Downloads.Count > 0;

        public DownloadsViewModel(IGameUpdaterService updaterService)
        {
            _updaterService = updaterService;
            _updaterService.UpdatesQueueChanged += UpdatesQueueChanged;
            _downloads = _updaterService.UpdatesQueue;
        }

        private void UpdatesQueueChanged(object sender, EventArgs e)
        {
            _downloads = _updaterService.UpdatesQueue;
            // HasDownloads derives from Downloads, so both need notifying.
            RaisePropertyChanged(nameof(Downloads));
            RaisePropertyChanged(nameof(HasDownloads));
        }
    }
}
