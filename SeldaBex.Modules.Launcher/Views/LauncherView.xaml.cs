/*
 * Sizes the main window from the saved settings each time the launcher view is loaded. Width and
 * height come from AppSettingsService, and the full-screen flag chooses between a maximized and a
 * normal window state.
 */
using System.Windows;
using System.Windows.Controls;
using SeldaBex.Modules.AppSettings;

namespace SeldaBex.Modules.Launcher.Views
{
    /// <summary>
    /// Interaction logic for LauncherView.xaml
    /// </summary>
    public partial class LauncherView : UserControl
    {
        private readonly AppSettingsService _appSettingsService;
        private readonly Window _mainWindow;

        public LauncherView(AppSettingsService appSettingsService, Window mainWindow)
        {
            InitializeComponent();

            _appSettingsService = appSettingsService;
            _mainWindow = mainWindow;
        }
        
        private void LauncherView_Loaded(object sender, RoutedEventArgs e)
        {
            _mainWindow.Width = _appSettingsService.WinWidth;
            _mainWindow.Height = _appSettingsService.WinHeight;

            // When maximized, the width and height set above do not decide the shown size; they
            // apply once the window returns to Normal.
            if (_appSettingsService.WinFullScreen)
                _mainWindow.WindowState = WindowState.Maximized;
            else
                _mainWindow.WindowState = WindowState.Normal;

            // UpdateLayout forces an immediate layout pass so the new size and state take effect
            // at once.
            _mainWindow.UpdateLayout();
        }
    }
}
