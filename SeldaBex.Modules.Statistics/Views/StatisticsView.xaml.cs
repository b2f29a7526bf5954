/*
 * WPF user control whose constructor only loads its XAML-defined visual tree.
 */
using System.Windows.Controls;

namespace SeldaBex.Modules.Statistics.Views;

public partial class StatisticsView : UserControl
{
    public StatisticsView()
    {
        InitializeComponent();
    }
}
