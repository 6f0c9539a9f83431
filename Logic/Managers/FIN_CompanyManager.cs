using System.Data;
using Logic.Database;
using Logic.Models;

namespace Logic.Managers
{
    public class FIN_CompanyManager : BaseManager<Company>
    {
        /// <summary>Las empresas; IsEnabled queda en false hasta que un rol del usuario la habilite.</summary>
        public List<Company> GetAllBy()
        {
            return Run(() => DbHelper.GetTable("SELECT Id_Empresa, Name FROM FIN_Company ORDER BY Id_Empresa")
                .Rows.Cast<DataRow>().Select(row => new Company { Id_Empresa = Convert.ToInt32(row["Id_Empresa"]), Name = row["Name"] as string }).ToList())
                ?? new List<Company>();
        }

        /// <summary>Pagos programados por empresa y semana, de los periodos que terminan en las últimas seis semanas.</summary>
        public List<CompanyChart> GetPayments()
        {
            return Run(() => Map(DbHelper.GetTable(
                "SELECT w.Id_Empresa, p.WeekNumber, SUM(s.TotalMXN) AS TotalMXN, SUM(s.TotalUSD) AS TotalUSD " +
                "FROM FIN_CtrlScheduledPayment s JOIN FIN_PeriodPayment p ON p.PeriodPayment_ID = s.PeriodPayment_ID JOIN FIN_Wallet w ON w.Wallet_ID = p.Wallet_ID " +
                "WHERE p.DateEnd > @dateFrom GROUP BY w.Id_Empresa, p.WeekNumber ORDER BY w.Id_Empresa, MIN(p.DateInit)",
                new { dateFrom = DateTime.Today.AddDays(-42) }))) ?? new List<CompanyChart>();
        }

        /// <summary>Lo que falta pagar de las facturas de las carteras de cada empresa.</summary>
        public List<CompanyChart> GetActualDebt()
        {
            return Run(() => Map(DbHelper.GetTable(
                "SELECT w.Id_Empresa, 0 AS WeekNumber, SUM(x.PendingMXN) AS TotalMXN, SUM(x.PendingUSD) AS TotalUSD " +
                "FROM FIN_Xml x JOIN FIN_Wallet w ON w.Wallet_ID = x.Wallet_ID GROUP BY w.Id_Empresa"))) ?? new List<CompanyChart>();
        }

        private static List<CompanyChart> Map(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(row => new CompanyChart
            {
                Id_Empresa = Convert.ToInt32(row["Id_Empresa"]),
                WeekNumber = Convert.ToInt32(row["WeekNumber"]),
                TotalMXN = Convert.ToDouble(row["TotalMXN"]),
                TotalUSD = Convert.ToDouble(row["TotalUSD"])
            }).ToList();
        }
    }
}
