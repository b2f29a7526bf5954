/*
 * WPF user control code-behind that only loads its XAML-defined layout.
 */
namespace SeldaBex.Modules.SelfUpdating.Views
{
    using System.Windows.Controls;

    /// <summary>
    ///     Interaction logic for SelfUpdateView.xaml.
    /// </summary>
    public partial class SelfUpdateView : UserControl
    {
        public SelfUpdateView()
        {
            // Builds the XAML-defined child elements; without this call the control shows nothing.
            this.InitializeComponent();
        }
    }
}
