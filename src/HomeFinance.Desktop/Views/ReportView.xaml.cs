/*
 * Code-behind for the report screen; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace HomeFinance.Desktop.Views;

public partial class ReportView : UserControl
{
    public ReportView()
    {
        InitializeComponent();
    }
}
