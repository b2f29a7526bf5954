using System.Windows;
using System.Windows.Controls;
using SeldaBex.Modules.Accounts.ViewModels;

namespace SeldaBex.Modules.Accounts.Views
{
    /// <summary>
    /// Interaction logic for AccountView.xaml
    /// </summary>
    public partial class AccountView : UserControl
    {
        public static readonly DependencyProperty IsFullOpenProperty = DependencyProperty.Register(nameof(IsFullOpen), typeof(bool), typeof(AccountView), new PropertyMetadata(false));

        public AccountView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is full open.
        /// </summary>
        public bool IsFullOpen
        {
            get { return (bool)GetValue(IsFullOpenProperty); }
            // Only code runs this setter; bindings, styles and XAML write the property directly,
            // leaving the view model unsynced.
            set
            {
                // DataContext must already be an AccountViewModel, or the cast throws.
                this.SetValue(IsFullOpenProperty, value);
                ((AccountViewModel)this.DataContext).IsFullOpen = value;
            }
        }
    }
}
