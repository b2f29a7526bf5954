using System.Windows.Controls;

namespace SeldaBex.Modules.GptExperts.Views
{
    public partial class GptExpertsView : UserControl
    {
        public GptExpertsView()
        {
            // Loads the XAML layout, a button bound to OpenExpertsLinkCommand; without this call the control has no content.
            InitializeComponent();
        }
    }
}
