using System.Data;
using Logic.Database;
using Logic.Models;
using Logic.Models.Finance;

namespace Logic.Managers
{
    /// <summary>
    /// Deudas de una cartera: sus facturas (FIN_Xml con Wallet_ID) que aún tienen algo pendiente.
    /// </summary>
    public class FIN_DebtManager : BaseManager<Debt>
    {
        /// <summary>
        /// Las deudas abiertas de la cartera. TotalMXN/TotalUSD traen lo que falta pagar (igual que
        /// PendingMXN/PendingUSD): es el saldo que se reporta y el monto con que empieza un pago.
        /// </summary>
        public List<Debt> GetAllBy_v2(int walletId)
        {
            return Run(() => DbHelper.GetTable(
                "SELECT Xml_Id, Folio, DateFactura, ProviderName, ProviderRFC, ConceptCustom, PaymentConcept, Moneda, " +
                "PendingMXN, PendingUSD, segmentoNegocio, UsuarioAutoriza FROM FIN_Xml " +
                "WHERE Wallet_ID = @walletId AND (PendingMXN > 0 OR PendingUSD > 0) ORDER BY DateFactura, Xml_Id",
                new { walletId }).Rows.Cast<DataRow>().Select(row => new Debt
                {
                    Xml_Id = Convert.ToInt32(row["Xml_Id"]),
                    Folio = row["Folio"] as string,
                    DateFactura = row["DateFactura"] as DateTime? ?? default,
                    ProviderName = row["ProviderName"] as string,
                    RFC = row["ProviderRFC"] as string,
                    ConceptCustom = row["ConceptCustom"] as string,
                    PaymentConcept = row["PaymentConcept"] as string,
                    Moneda = row["Moneda"] as string,
                    TotalMXN = Convert.ToDouble(row["PendingMXN"]),
                    TotalUSD = Convert.ToDouble(row["PendingUSD"]),
                    PendingMXN = Convert.ToDouble(row["PendingMXN"]),
                    PendingUSD = Convert.ToDouble(row["PendingUSD"]),
                    segmentoNegocio = row["segmentoNegocio"] as string,
                    UsuarioAutoriza = row["UsuarioAutoriza"] as string
                }).ToList()) ?? new List<Debt>();
        }

        /// <summary>Registra una factura capturada a mano como deuda de la cartera, pendiente por su total.</summary>
        public void InsertSingle(Xml model, int walletId, string concept)
        {
            Run(() => DbHelper.Execute(
                "INSERT INTO FIN_Xml (Id_Empresa, Wallet_ID, Folio, DateFactura, ProviderName, ProviderRFC, Moneda, " +
                "TotalMXN, TotalUSD, PendingMXN, PendingUSD, PaymentConcept, ConceptCustom, IdUserCreated) " +
                "VALUES ((SELECT Id_Empresa FROM FIN_Wallet WHERE Wallet_ID = @walletId), @walletId, @Folio, @DateFactura, " +
                "@ProviderName, @ProviderRFC, @Moneda, @TotalMXN, @TotalUSD, @TotalMXN, @TotalUSD, @PaymentConcept, @concept, " +
                "@IdUserCreated)",
                new
                {
                    walletId,
                    model.Folio,
                    model.DateFactura,
                    model.ProviderName,
                    model.ProviderRFC,
                    model.Moneda,
                    TotalMXN = (decimal)model.TotalMXN,
                    TotalUSD = (decimal)model.TotalUSD,
                    model.PaymentConcept,
                    concept,
                    model.IdUserCreated
                }));
        }
    }
}
