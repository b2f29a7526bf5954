using System.Windows.Controls;


namespace SeldaBex.Modules.GameTariffication.Views
{
    /// <summary>
    /// Логика взаимодействия для SessionsGrid.xaml
    /// </summary>

    public partial class SessionsGrid : UserControl
    {
        public SessionsGrid()
        {
            // Builds the XAML and sets the datagrid field, which is null before this call.
            InitializeComponent();
        }
    }
}
