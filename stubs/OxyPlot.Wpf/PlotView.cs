// Stand-in for OxyPlot.Wpf's PlotView, which NuGet does not serve here: a control that takes a
// PlotModel and shows its title; it draws no chart.
using System.Windows;
using System.Windows.Controls;

namespace OxyPlot.Wpf
{
    public class PlotView : ContentControl
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(PlotModel), typeof(PlotView),
            new PropertyMetadata(null, (d, e) => ((PlotView)d).Content = (e.NewValue as PlotModel)?.Title));

        public PlotModel? Model
        {
            get => (PlotModel?)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }
    }
}
