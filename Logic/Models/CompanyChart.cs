/*
 * One chart point: a company's MXN and USD totals for one week number.
 */
namespace Logic.Models
{
    public class CompanyChart
    {
        public int Id_Empresa { get; set; }
        public double TotalMXN { get; set; }
        public double TotalUSD { get; set; }
        public int WeekNumber { get; set; }
    }
}
