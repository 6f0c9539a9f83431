// Stand-in for LiveCharts 0.9 core (not served by the package registry): only the types BrataVan uses.
using System.Collections.ObjectModel;

namespace LiveCharts;

public interface IChartValues { }

public interface ISeriesView
{
    IChartValues Values { get; set; }
    string Title { get; set; }
}

public class ChartValues<T> : ObservableCollection<T>, IChartValues
{
    public ChartValues() { }
    public ChartValues(IEnumerable<T> collection) : base(collection) { }
}

public class SeriesCollection : ObservableCollection<ISeriesView> { }
