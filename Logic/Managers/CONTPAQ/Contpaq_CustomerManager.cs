using System.Data;
using Logic.Database;
using Logic.Models.CONTPAQ;

namespace Logic.Managers.CONTPAQ
{
    public class Contpaq_CustomerManager
    {
        /// <summary>
        /// Los documentos con saldo pendiente del conjunto id (11 a 18: ingresos o pagos de una empresa).
        /// flag elige los clientes internacionales o los nacionales; ClientDebt no lleva importes, así que exchangeRate no cambia el resultado.
        /// </summary>
        public List<ClientDebt> GetCustomerIncomeDebt(int id, bool flag, double exchangeRate)
        {
            return DbHelper.GetTable("SELECT Document_ID, ServiceType FROM CONTPAQ_CustomerDocument WHERE Report_ID = @id AND International = @flag AND Pending > 0", new { id, flag })
                .Rows.Cast<DataRow>().Select(row => new ClientDebt { IdDocumento = Convert.ToInt32(row["Document_ID"]), SERVICETYPE = row["ServiceType"] as string }).ToList();
        }
    }
}
