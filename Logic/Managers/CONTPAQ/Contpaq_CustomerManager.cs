using System.Data;
using Logic.Database;
using Logic.Models.CONTPAQ;

namespace Logic.Managers.CONTPAQ
{
    public class Contpaq_CustomerManager
    {
        /// <summary>
        /// Los tipos de servicio con saldo pendiente del conjunto id (11 a 18: ingresos o pagos de una empresa).
        /// ClientDebt solo lleva SERVICETYPE, así que flag y exchangeRate no cambian el resultado.
        /// </summary>
        public List<ClientDebt> GetCustomerIncomeDebt(int id, bool flag, double exchangeRate)
        {
            return DbHelper.GetTable("SELECT ServiceType FROM CONTPAQ_CustomerDocument WHERE Report_ID = @id AND Pending > 0 GROUP BY ServiceType", new { id })
                .Rows.Cast<DataRow>().Select(row => new ClientDebt { SERVICETYPE = row["ServiceType"] as string }).ToList();
        }
    }
}
