/*
 * Mirrors the shared downloader's progress for the update view. Percentage and Speed read straight
 * from the downloader, and each ProgressChanged raises change notices for both so that bindings
 * read them again.
 */
using Prism.Mvvm;
using LauncherCoreLibrary.Services.SelfUpdating;
using System;

namespace SeldaBex.Modules.SelfUpdating.ViewModels
{
    public class SelfUpdateViewModel : BindableBase
    {
        private readonly IUpdateDownloader _downloader;

        public double Percentage => _downloader.ProgessPercentage;

        public double Speed => _downloader.Speed;

        public SelfUpdateViewModel(IUpdateDownloader downloader)
        {
            _downloader = downloader;
            _downloader.ProgressChanged += Downloader_ProgressChanged;
        }

        private void Downloader_ProgressChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("Percentage");
            RaisePropertyChanged("Speed");
        }
    }
}
