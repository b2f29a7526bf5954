using System.Windows.Controls;

namespace SeldaBex.Modules.UserInfo.Views
{
    /// <summary>
    /// Interaction logic for UserRatingView.xaml
    /// </summary>
    public partial class UserRatingView : UserControl
    {
        public UserRatingView()
        {
            // Loads the paired XAML markup; this view holds no other setup.
            InitializeComponent();
        }
    }
}
