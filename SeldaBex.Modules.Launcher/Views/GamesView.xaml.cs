using System.Windows.Controls;
using SeldaBex.Modules.Launcher.ViewModels;

namespace SeldaBex.Modules.Launcher.Views
{
    /// <summary>
    /// Interaction logic for GamesView.xaml
    /// </summary>
    public partial class GamesView : UserControl
    {
        public GamesView()
        {
            InitializeComponent();

            // The view model clears the selection and shows the favourites strip while the list is
            // shown, and hides the strip when another screen replaces it.
            Loaded += (s, e) => ((GamesViewModel)DataContext).LoadedCommand.Execute(null);
            Unloaded += (s, e) => ((GamesViewModel)DataContext).UnloadedCommand.Execute(null);
        }
    }
}
