/*
 * Code-behind for a user control that adds one double dependency property, ActionButtonOpacity,
 * which styles, bindings or animations can set on the control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SeldaBex.Modules.Favorites.Views;

/// <summary>
/// Interaction logic for FavoriteGameView.xaml
/// </summary>
public partial class FavoriteGameView : UserControl
{
    /// <summary>
    /// Default is 0.0, so an unset control reads 0; the wrapper only forwards to GetValue and
    /// SetValue, because WPF bindings bypass it.
    /// </summary>
    public static readonly DependencyProperty ActionButtonOpacityProperty = 
        DependencyProperty.Register("ActionButtonOpacity", typeof(double), typeof(FavoriteGameView), new PropertyMetadata(0.0));

    public double ActionButtonOpacity
    {
        get { return (double)GetValue(ActionButtonOpacityProperty); }
        set { SetValue(ActionButtonOpacityProperty, value); }
    }

    public FavoriteGameView()
	{
        InitializeComponent();
	}
}
