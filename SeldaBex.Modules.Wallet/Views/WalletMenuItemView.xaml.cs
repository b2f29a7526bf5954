/*
 * Code-behind for a user control that exposes IsFullOpen and Amount as dependency properties for
 * its XAML and host bindings. The constructor loads the layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace SeldaBex.Modules.Wallet.Views
{
    /// <summary>
    /// Логика взаимодействия для WalletMenuItemView.xaml
    /// </summary>
    public partial class WalletMenuItemView : UserControl
    {
        /// <summary>
        /// Defaults to false until a binding or setter supplies a value.
        /// </summary>
        public static readonly DependencyProperty IsFullOpenProperty = DependencyProperty.Register(
            nameof(IsFullOpen), typeof(bool), typeof(WalletMenuItemView), new PropertyMetadata(false));
        public bool IsFullOpen
        {
            // Bindings bypass this wrapper and use GetValue and SetValue directly, so it should
            // stay a plain pass-through.
            get => (bool)GetValue(IsFullOpenProperty);
            set => SetValue(IsFullOpenProperty, value);
        }

        /// <summary>
        /// Registered with a default of 0, the same default as the header view's Amount.
        /// </summary>
        public static readonly DependencyProperty AmountProperty = DependencyProperty.Register(
            nameof(Amount), typeof(int), typeof(WalletMenuItemView), new PropertyMetadata(0));
        public int Amount
        {
            get => (int)GetValue(AmountProperty);
            set => SetValue(AmountProperty, value);
        }

        public WalletMenuItemView()
        {
            InitializeComponent();
        }
    }
}
