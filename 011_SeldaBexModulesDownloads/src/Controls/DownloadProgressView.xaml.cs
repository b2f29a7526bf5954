using System.Windows.Controls;

namespace SeldaBex.Modules.Downloads.Controls
{
    public partial class DownloadProgressView : UserControl
    {
        public DownloadProgressView()
        {
            // Loads the XAML markup, which holds only an empty Grid.
            InitializeComponent();
        }
    }
}
