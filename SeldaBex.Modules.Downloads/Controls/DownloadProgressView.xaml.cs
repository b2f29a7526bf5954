using System.Windows.Controls;

namespace SeldaBex.Modules.Downloads.Controls
{
    public partial class DownloadProgressView : UserControl
    {
        public DownloadProgressView()
        {
            // Loads the XAML markup: the game's title, a progress bar and the download speed.
            InitializeComponent();
        }
    }
}
