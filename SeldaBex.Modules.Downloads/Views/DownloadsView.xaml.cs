/*
 * Code-behind for the downloads view that only loads its XAML.
 */
using System.Windows.Controls;

namespace SeldaBex.Modules.Downloads.Views
{
    public partial class DownloadsView : UserControl
    {
        public DownloadsView()
        {
            InitializeComponent();
        }
    }
}
