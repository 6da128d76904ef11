/*
 * Code-behind for the dashboard screen; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace HomeFinance.Desktop.Views;

public partial class DashboardView : UserControl
{
    public DashboardView()
    {
        InitializeComponent();
    }
}
