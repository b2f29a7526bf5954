using System;
using System.Windows;
using SeldaBex.Modules.AppSettings;
using SeldaBex.Modules.Launcher.Views;

namespace SeldaBex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly AppSettingsService _appSettingsService;

        public MainWindow(AppSettingsService appSettingsService)
        {
            InitializeComponent();

            // The launcher's size until the user changes it there.
            _appSettingsService = appSettingsService;
            _appSettingsService.WinWidth = Width;
            _appSettingsService.WinHeight = Height;
        }

        /// <summary>
        /// Keeps the size and full-screen state the user gives the launcher screen; the sign-in
        /// screen sets a size of its own, which LauncherView replaces with this one when it loads.
        /// </summary>
        private void MainWindow_SizeOrStateChanged(object sender, EventArgs e)
        {
            if (MainRegion.Content is not LauncherView)
                return;

            _appSettingsService.WinFullScreen = WindowState == WindowState.Maximized;
            // While maximized or minimized the size is not the one to come back to.
            if (WindowState == WindowState.Normal)
            {
                _appSettingsService.WinWidth = ActualWidth;
                _appSettingsService.WinHeight = ActualHeight;
            }
        }
    }
}
