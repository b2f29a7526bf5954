/*
 * Sets the window passed to the constructor to 1366 by 768 when this authorization view is
 * created, then forces a layout pass so the new size applies at once.
 */
using System.Windows.Controls;

namespace SeldaBex.Modules.Authorizaton.Views
{
    /// <summary>
    /// Логика взаимодействия для AuthorizationView.xaml
    /// </summary>
    public partial class AuthorizationView : UserControl
    {
        System.Windows.Window _mainWindow;
        public AuthorizationView(System.Windows.Window mainWindow)
        {
            InitializeComponent();
            _mainWindow = mainWindow;
            _mainWindow.Width = 1366;
            _mainWindow.Height = 768;
            _mainWindow.UpdateLayout();
        }
    }
}
