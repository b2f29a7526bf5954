/*
 * Code-behind of the question dialog's view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace LauncherCoreLibrary.Views
{
    public partial class MessageDialogView : UserControl
    {
        public MessageDialogView()
        {
            InitializeComponent();
        }
    }
}
