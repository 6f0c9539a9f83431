/*
 * Stores an uploaded CFDI invoice with its concept lines, and lists the stored invoices that have
 * a UUID. Insert checks the UUID, writes the invoice and then each concept, all in one
 * transaction. A duplicate UUID or a failing line therefore leaves nothing committed.
 */
using Logic.Database;
using Logic.Models.Finance;

namespace Logic.Managers
{
    public class FIN_XmlManager : BaseManager<Xml>
    {
        /// <summary>Guarda la factura con sus conceptos; un UUID ya registrado no se guarda otra vez.</summary>
        public void Insert(Xml model)
        {
            Run(() =>
            {
                using var connection = DbHelper.GetConnection();
                using var transaction = connection.BeginTransaction();
                // The check runs on the same connection and transaction as the inserts, so the
                // duplicate error is thrown before anything is written.
                if (Convert.ToInt32(DbHelper.CreateCommand(connection, "SELECT COUNT(*) FROM FIN_Xml WHERE UUID = @UUID", new { model.UUID }, transaction).ExecuteScalar()) > 0)
                    throw new InvalidOperationException($"La factura con UUID {model.UUID} ya está registrada.");

                // TotalMXN and TotalUSD are each bound twice, so a new invoice starts with pending
                // amounts equal to its totals; these are the balances that InsertSpecialDebt later
                // lowers. The id returned by DbHelper.Insert is stored in model.Xml_Id, which the
                // caller sees after the call and which ties every concept row to this invoice.
                model.Xml_Id = DbHelper.Insert(connection,
                    "INSERT INTO FIN_Xml (UUID, Folio, DateFactura, ProviderName, ProviderRFC, ReceptorRFC, Moneda, MetodoPago, TotalMXN, TotalUSD, PendingMXN, PendingUSD, " +
                    "PaymentConcept, TotalRetenciones, TotalImpuestosTransladados, TasaCuota, FileName, IdUserCreated) " +
                    "VALUES (@UUID, @Folio, @DateFactura, @ProviderName, @ProviderRFC, @ReceptorRFC, @Moneda, @MetodoPago, @TotalMXN, @TotalUSD, @TotalMXN, @TotalUSD, " +
                    "@PaymentConcept, @TotalRetenciones, @TotalImpuestosTransladados, @TasaCuota, @FileName, @IdUserCreated)",
                    new
                    {
                        model.UUID, model.Folio, model.DateFactura, model.ProviderName, model.ProviderRFC, model.ReceptorRFC, model.Moneda, model.MetodoPago,
                        model.TotalMXN, model.TotalUSD, model.PaymentConcept, model.TotalRetenciones, model.TotalImpuestosTransladados, model.TasaCuota,
                        model.FileName, model.IdUserCreated
                    }, transaction);

                // A null ConceptsXml counts as an empty list, so the invoice is saved without
                // concept rows.
                foreach (var concept in model.ConceptsXml ?? new List<ConceptosXml>())
                    DbHelper.CreateCommand(connection,
                        "INSERT INTO FIN_ConceptosXml (Xml_Id, Cantidad, Description, ClaveProdServ, ValorUnitario, TotalMXN, TotalUSD) " +
                        "VALUES (@Xml_Id, @Cantidad, @Description, @ClaveProdServ, @ValorUnitario, @TotalMXN, @TotalUSD)",
                        new { model.Xml_Id, concept.Cantidad, concept.Description, concept.ClaveProdServ, concept.ValorUnitario, concept.TotalMXN, concept.TotalUSD },
                        transaction).ExecuteNonQuery();

                transaction.Commit();
            });
        }

        /// <summary>Las facturas CFDI subidas (con UUID), de la más reciente a la más antigua.</summary>
        public List<Xml> GetAllBy()
        {
            // UUID IS NOT NULL leaves out invoices captured by hand through
            // FIN_DebtManager.InsertSingle, which sets no UUID. DateFactura stays null when the
            // column is null, and a null IdUserCreated becomes 0.
            return Run(() => DbHelper.GetTable(
                "SELECT Xml_Id, UUID, Folio, DateFactura, ProviderName, ProviderRFC, ReceptorRFC, Moneda, MetodoPago, TotalMXN, TotalUSD, " +
                "PaymentConcept, TotalRetenciones, TotalImpuestosTransladados, TasaCuota, FileName, IdUserCreated FROM FIN_Xml " +
                "WHERE UUID IS NOT NULL ORDER BY Xml_Id DESC").Rows.Cast<System.Data.DataRow>().Select(row => new Xml
                {
                    Xml_Id = Convert.ToInt32(row["Xml_Id"]),
                    UUID = row["UUID"] as string,
                    Folio = row["Folio"] as string,
                    DateFactura = row["DateFactura"] as DateTime?,
                    ProviderName = row["ProviderName"] as string,
                    ProviderRFC = row["ProviderRFC"] as string,
                    ReceptorRFC = row["ReceptorRFC"] as string,
                    Moneda = row["Moneda"] as string,
                    MetodoPago = row["MetodoPago"] as string,
                    TotalMXN = Convert.ToDouble(row["TotalMXN"]),
                    TotalUSD = Convert.ToDouble(row["TotalUSD"]),
                    PaymentConcept = row["PaymentConcept"] as string,
                    TotalRetenciones = Convert.ToDouble(row["TotalRetenciones"]),
                    TotalImpuestosTransladados = Convert.ToDouble(row["TotalImpuestosTransladados"]),
                    TasaCuota = Convert.ToDouble(row["TasaCuota"]),
                    FileName = row["FileName"] as string,
                    IdUserCreated = row["IdUserCreated"] as int? ?? 0
                }).ToList()) ?? new List<Xml>();
        }
    }
}
