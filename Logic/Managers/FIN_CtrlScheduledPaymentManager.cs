/*
 * Reads a period's scheduled payments, joined to their invoices and to one provider's bank data.
 * It also records one payment spread over several debts by lowering each invoice's pending amounts
 * and adding one scheduled-payment row per debt. That write path runs in a single transaction, so
 * pending balances and payment rows change together.
 */
using System.Data;
using Logic.Database;
using Logic.Models;

namespace Logic.Managers
{
    /// <summary>
    /// Pagos programados de un periodo; cada renglón paga una parte (o todo) de lo pendiente de una deuda.
    /// </summary>
    public class FIN_CtrlScheduledPaymentManager : BaseManager<CtrlScheduledPayment>
    {
        /// <summary>
        /// Los pagos del periodo, con los datos bancarios que el proveedor de la factura (por RFC) tiene
        /// en la cartera walletId.
        /// </summary>
        public List<CtrlScheduledPayment> GetAllBy_v2(int periodPaymentId, int walletId)
        {
            // The subquery picks the lowest Provider_ID among enabled providers with the invoice's
            // RFC in walletId. At most one provider row therefore joins per payment, and providers
            // repeated by RFC don't duplicate payments. With no match, the LEFT JOIN leaves the
            // bank columns null and IsForeign falls back to false. A null DateFactura becomes
            // DateTime.MinValue.
            return Run(() => DbHelper.GetTable(
                "SELECT s.CtrlScheduledPayment_ID, s.TotalMXN, s.TotalUSD, s.Discount, s.ConceptCustom, s.OffTime, " +
                "x.ProviderName, x.Folio, x.DateFactura, x.Moneda, x.segmentoNegocio, x.UsuarioAutoriza, x.ProviderRFC, " +
                "p.BankName, p.BankNameUSD, p.Clabe, p.ClabeUSD, p.IsForeign " +
                "FROM FIN_CtrlScheduledPayment s JOIN FIN_Xml x ON x.Xml_Id = s.Xml_Id " +
                "LEFT JOIN UTIL_Provider p ON p.Provider_ID = (SELECT MIN(u.Provider_ID) FROM UTIL_Provider u " +
                "WHERE u.RFC = x.ProviderRFC AND u.Wallet_ID = @walletId AND u.IsEnabled = @enabled) " +
                "WHERE s.PeriodPayment_ID = @periodPaymentId ORDER BY x.ProviderName, x.Folio",
                new { periodPaymentId, walletId, enabled = true }).Rows.Cast<DataRow>().Select(row => new CtrlScheduledPayment
                {
                    CtrlScheduledPayment_ID = Convert.ToInt32(row["CtrlScheduledPayment_ID"]),
                    TotalMXN = Convert.ToDouble(row["TotalMXN"]),
                    TotalUSD = Convert.ToDouble(row["TotalUSD"]),
                    Discount = Convert.ToDouble(row["Discount"]),
                    ConceptCustom = row["ConceptCustom"] as string,
                    OffTime = Convert.ToBoolean(row["OffTime"]),
                    ProviderName = row["ProviderName"] as string,
                    Folio = row["Folio"] as string,
                    DateFactura = row["DateFactura"] as DateTime? ?? default,
                    Moneda = row["Moneda"] as string,
                    segmentoNegocio = row["segmentoNegocio"] as string,
                    UsuarioAutoriza = row["UsuarioAutoriza"] as string,
                    RFC = row["ProviderRFC"] as string,
                    BankName = row["BankName"] as string,
                    BankNameUSD = row["BankNameUSD"] as string,
                    Clabe = row["Clabe"] as string,
                    ClabeUSD = row["ClabeUSD"] as string,
                    IsForeign = row["IsForeign"] as bool? ?? false
                }).ToList()) ?? new List<CtrlScheduledPayment>();
        }

        /// <summary>
        /// Un pago con un concepto sobre varias deudas: TotalMXN/TotalUSD de cada deuda es lo que se le paga,
        /// a lo más su pendiente, que baja en ese monto. Todo o nada.
        /// </summary>
        public void InsertSpecialDebt(List<Debt> debts, int idUsuario, int periodPaymentId, string concept)
        {
            Run(() =>
            {
                using var connection = DbHelper.GetConnection();
                using var transaction = connection.BeginTransaction();
                foreach (var debt in debts)
                {
                    // The amounts are bound as decimal, so the pending check and the subtraction
                    // in SQL work on decimal values.
                    var mxn = (decimal)debt.TotalMXN;
                    var usd = (decimal)debt.TotalUSD;
                    // The decrement and its check share one statement, and the row changes only if
                    // both pending amounts cover the payment. Example: with PendingMXN 1000 and
                    // PendingUSD 0, paying 400 MXN and 0 USD leaves 600, while paying 1200 MXN
                    // matches no row. An unknown Xml_Id also yields zero rows.
                    var updated = DbHelper.CreateCommand(connection,
                        "UPDATE FIN_Xml SET PendingMXN = PendingMXN - @mxn, PendingUSD = PendingUSD - @usd " +
                        "WHERE Xml_Id = @Xml_Id AND PendingMXN >= @mxn AND PendingUSD >= @usd",
                        new { mxn, usd, debt.Xml_Id }, transaction).ExecuteNonQuery();
                    // Throwing here skips Commit, so the decrements and inserts already done for
                    // earlier debts in this loop are not committed either.
                    if (updated == 0)
                        throw new InvalidOperationException($"El pago de la factura {debt.Folio} excede lo pendiente.");

                    DbHelper.CreateCommand(connection,
                        "INSERT INTO FIN_CtrlScheduledPayment (PeriodPayment_ID, Xml_Id, TotalMXN, TotalUSD, ConceptCustom, IdUserCreated) " +
                        "VALUES (@periodPaymentId, @Xml_Id, @mxn, @usd, @concept, @idUsuario)",
                        new { periodPaymentId, debt.Xml_Id, mxn, usd, concept, idUsuario }, transaction).ExecuteNonQuery();
                }
                // An empty debts list reaches this point with nothing written.
                transaction.Commit();
            });
        }
    }
}
