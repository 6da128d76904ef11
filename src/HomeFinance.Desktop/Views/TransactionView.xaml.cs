/*
 * Code-behind for the transaction screen; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace HomeFinance.Desktop.Views;

public partial class TransactionView : UserControl
{
    public TransactionView()
    {
        InitializeComponent();
    }
}
