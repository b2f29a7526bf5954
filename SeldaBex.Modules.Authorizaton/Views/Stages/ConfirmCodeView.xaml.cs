/*
 * WPF code-behind whose only work is loading the control's XAML-defined layout when constructed.
 */
using System.Windows.Controls;


namespace SeldaBex.Modules.Authorizaton.Views.Stages
{
    /// <summary>
    /// Логика взаимодействия для ConfirmCodeView.xaml
    /// </summary>
    public partial class ConfirmCodeView : UserControl
    {
        public ConfirmCodeView()
        {
            // Builds the visual tree from the XAML; without it the control shows nothing.
            InitializeComponent();            
        }
    }
}
