using System.Windows.Controls;

namespace SeldaBex.Modules.Preparation.Views
{
    /// <summary>
    /// Логика взаимодействия для PrepareView.xaml
    /// </summary>
    public partial class PrepareView : UserControl
    {
        public PrepareView()
        {
            // Without this call the markup in PrepareView.xaml is never loaded.
            InitializeComponent();
        }
    }
}
