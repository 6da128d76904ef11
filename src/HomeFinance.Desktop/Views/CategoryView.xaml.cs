/*
 * Code-behind for the category screen; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace HomeFinance.Desktop.Views;

public partial class CategoryView : UserControl
{
    public CategoryView()
    {
        InitializeComponent();
    }
}
