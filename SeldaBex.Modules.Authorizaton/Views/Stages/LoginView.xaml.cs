using System.Windows.Controls;


namespace SeldaBex.Modules.Authorizaton.Views.Stages
{
    /// <summary>
    /// Логика взаимодействия для LoginView.xaml
    /// </summary>
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            // Loads the markup and assigns InputBox; InputBox stays null until this returns.
            InitializeComponent();
        }
    }

}
