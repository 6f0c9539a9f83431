// Stand-in for LiveCharts.Wpf 0.9 (not served by the package registry): only the types BrataVan uses; the chart draws nothing.
using System.Windows;
using System.Windows.Controls;

namespace LiveCharts.Wpf;

public class LineSeries : ISeriesView
{
    public IChartValues Values { get; set; }
    public string Title { get; set; }
}

public class ColumnSeries : ISeriesView
{
    public IChartValues Values { get; set; }
    public string Title { get; set; }
}

public class CartesianChart : Control
{
    public static readonly DependencyProperty SeriesProperty =
        DependencyProperty.Register(nameof(Series), typeof(SeriesCollection), typeof(CartesianChart));

    public SeriesCollection Series
    {
        get => (SeriesCollection)GetValue(SeriesProperty);
        set => SetValue(SeriesProperty, value);
    }
}
