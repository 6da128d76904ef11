/*
 * Code-behind for the search screen; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace HomeFinance.Desktop.Views;

public partial class SearchView : UserControl
{
    public SearchView()
    {
        InitializeComponent();
    }
}
