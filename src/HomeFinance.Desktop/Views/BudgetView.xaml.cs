/*
 * Code-behind for the budget screen; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace HomeFinance.Desktop.Views;

public partial class BudgetView : UserControl
{
    public BudgetView()
    {
        InitializeComponent();
    }
}
