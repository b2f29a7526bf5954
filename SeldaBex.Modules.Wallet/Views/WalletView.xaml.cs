using System.Windows.Controls;

namespace SeldaBex.Modules.Wallet.Views
{
    /// <summary>
    /// Логика взаимодействия для WalletView.xaml
    /// </summary>
    public partial class WalletView : UserControl
    {
        public WalletView()
        {
            // Loads the XAML content; elements it names are null before this call.
            InitializeComponent();
        }
    }
}
