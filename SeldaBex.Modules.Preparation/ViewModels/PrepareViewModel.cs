/*
 * Copies the preparation's progress into a bindable property. It starts from the service's last
 * report, so a screen opened part way through shows the current step, and then it follows each
 * ProgressChanged.
 */
using LauncherCoreLibrary.Entities;
using LauncherCoreLibrary.Services;
using Prism.Mvvm;

namespace SeldaBex.Modules.Preparation.ViewModels
{
    /// <summary>
    /// The preparation screen: follows the preparation's progress.
    /// </summary>
    public class PrepareViewModel : BindableBase
    {
        private UpdateProgressEventArs _progress;

        public UpdateProgressEventArs Progress { get => _progress; private set => SetProperty(ref _progress, value); }

        public PrepareViewModel(IPrepareService prepareService)
        {
            _progress = prepareService.Progress;
            prepareService.ProgressChanged += (s, e) => Progress = e;
        }
    }
}
