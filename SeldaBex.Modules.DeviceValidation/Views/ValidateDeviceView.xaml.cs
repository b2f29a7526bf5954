/*
 * WPF user control code-behind whose constructor only builds the XAML-defined layout.
 */
using System.Windows.Controls;

namespace SeldaBex.Modules.DeviceValidation.Views
{
    /// <summary>
    /// Interaction logic for ValidateDeviceView.xaml
    /// </summary>
    public partial class ValidateDeviceView : UserControl
    {
        public ValidateDeviceView()
        {
            // Skipping this leaves the control without its markup-defined content.
            InitializeComponent();
        }
    }
}
