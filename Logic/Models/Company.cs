/*
 * Holds company data plus LiveCharts chart state: the series, the axis labels and a formatter that
 * turns Y values into text.
 */
using LiveCharts;

namespace Logic.Models
{
    public class Company
    {
        public int Id_Empresa { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
        public SeriesCollection ChartSeries { get; set; }
        public List<string> AxisLabels { get; set; }
        public Func<double, string> YFormatter { get; set; }
    }
}
