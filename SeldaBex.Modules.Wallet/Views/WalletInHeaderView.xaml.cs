/*
 * Code-behind for a user control that exposes an integer Amount and an ICommand Click as
 * dependency properties, so the control's XAML and its host can bind to them. The constructor
 * loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SeldaBex.Modules.Wallet.Views
{
    /// <summary>
    /// Логика взаимодействия для WalletInHeaderView.xaml
    /// </summary>
    public partial class WalletInHeaderView : UserControl
    {
        /// <summary>
        /// Registered with a default of 0, so an unbound control reports zero.
        /// </summary>
        public static readonly DependencyProperty AmountProperty = DependencyProperty.Register(
            nameof(Amount), typeof(int), typeof(WalletInHeaderView), new PropertyMetadata(0));
        public int Amount
        {
            // WPF bindings call GetValue and SetValue directly, so logic added to this wrapper
            // would be skipped when the value comes from a binding.
            get => (int)GetValue(AmountProperty);
            set => SetValue(AmountProperty, value);
        }

        /// <summary>
        /// Defaults to null until a host sets or binds a command.
        /// </summary>
        public static readonly DependencyProperty ClickProperty = DependencyProperty.Register(
            nameof(Click), typeof(ICommand), typeof(WalletInHeaderView), new PropertyMetadata(null));
        public ICommand Click
        {
            get => (ICommand)GetValue(ClickProperty);
            set => SetValue(ClickProperty, value);
        }

        public WalletInHeaderView()
        {
            InitializeComponent();
        }
    }
}
