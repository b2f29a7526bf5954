using System.Windows.Controls;

namespace SeldaBex.Modules.Search.Views
{
    /// <summary>
    /// Interaction logic for SearchView.xaml
    /// </summary>
    public partial class SearchView : UserControl
    {
        public SearchView()
        {
            // Loads SearchView.xaml; SearchBox stays null until this call returns.
            InitializeComponent();
        }
    }
}
