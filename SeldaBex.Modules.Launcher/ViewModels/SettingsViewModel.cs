/*
 * Gives the settings screen lists of displays, cameras and resolutions, taken once at
 * construction. The three selections read and write IGameRunSettings directly and keep no copy
 * here, so the settings object always holds the current choice.
 */
using System.Collections.Generic;
using LauncherCoreLibrary.Services;
using Prism.Mvvm;

namespace SeldaBex.Modules.Launcher.ViewModels
{
    /// <summary>
    /// The game-run settings screen: the display, web camera and resolution games start with,
    /// each choice written straight into IGameRunSettings.
    /// </summary>
    public class SettingsViewModel : BindableBase
    {
        private readonly IGameRunSettings _settings;

        public List<string> Displays { get; }
        public List<string> Webcams { get; }
        public List<string> Resolutions { get; }

        /// <summary>
        /// Zero-based index into Displays.
        /// </summary>
        public int SelectedDisplay
        {
            get => _settings.Display;
            // The index is stored as given, with no range check against Displays.
            set { _settings.Display = value; RaisePropertyChanged(); }
        }

        public string SelectedWebcam
        {
            get => _settings.Webcam;
            set { _settings.Webcam = value; RaisePropertyChanged(); }
        }

        public string SelectedResolution
        {
            get => _settings.Resolution;
            set { _settings.Resolution = value; RaisePropertyChanged(); }
        }

        public SettingsViewModel(IDisplayInfo displayInfo, IWebCamInfo webCamInfo, IResolutionInfo resolutionInfo, IGameRunSettings settings)
        {
            _settings = settings;
            // The lists are captured once. WebCamInfo runs a new WMI query on each read, so the
            // camera list here stays as it was when this view model was built.
            Displays = displayInfo.AllDisplays;
            Webcams = webCamInfo.AllCameras;
            Resolutions = resolutionInfo.AvailableGameResolutions;
        }
    }
}
