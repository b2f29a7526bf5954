using System.Windows.Controls;

namespace SeldaBex.Modules.Favorites.Views;

/// <summary>
/// Interaction logic for FavoritesStripView.xaml
/// </summary>
public partial class FavoritesStripView : UserControl
{
	public FavoritesStripView()
	{
		// InitializeComponent loads the XAML, so named elements are null before this call.
		InitializeComponent();
	}
}
