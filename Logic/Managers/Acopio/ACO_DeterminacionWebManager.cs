/*
 * Reads and updates the acopio tables behind the determinations through DbHelper, with one
 * statement or one short transaction per method on the default connection. Most queries put each
 * column alias in double quotes so the result keeps the same column names under PostgreSQL, which
 * folds unquoted names to lower case, and under SQL Server. Methods with a try block turn any
 * failure into null, false or -1; the others let the exception reach the caller.
 * GetTablasDeterminacion assembles five tables in a fixed order from separate queries on the same
 * determination id.
 */
using System.Configuration;
using System.Data;
using System.IO;
using Logic.Database;

namespace Logic.Managers.Acopio
{
    /// <summary>
    /// Datos de acopio detrás de las determinaciones: lotes, incidencias, bonificaciones, archivos del
    /// beneficiario y órdenes de trámite. Cada método devuelve su resultado directamente.
    /// </summary>
    public class ACO_DeterminacionWebManager
    {
        /// <summary>Órdenes de trámite de un rango de fechas, pendientes o aprobadas; null si la consulta falla.</summary>
        public DataTable GetOrdenTramite(DateTime from, DateTime to, string search, bool approved)
        {
            try
            {
                // The range is half-open on whole days: to.Date plus one day makes the last day
                // inclusive, so equal from and to cover that single day. The search is lower-cased
                // and wrapped in %, so a null or empty search only requires the name or the folio
                // to be non-null.
                return DbHelper.GetTable(
                    @"SELECT Id_FolioTramite AS ""Id_FolioTramite"", Nombre AS ""Nombre"", Folio AS ""Folio"", Id_Usuario AS ""Id_Usuario"",
                             Fecha AS ""Fecha"", Estatus AS ""Estatus"", Telefono_Usuario AS ""Telefono_Usuario"", IsAprobado AS ""IsAprobado""
                      FROM ACO_FolioTramite
                      WHERE Fecha >= @from AND Fecha < @to AND IsAprobado = @aprobado
                        AND (LOWER(Nombre) LIKE @search OR CAST(Folio AS varchar(20)) LIKE @search)
                      ORDER BY Fecha DESC",
                    new { from = from.Date, to = to.Date.AddDays(1), aprobado = approved ? 1 : 0, search = "%" + (search ?? "").ToLower() + "%" });
            }
            catch (Exception)
            {
                // Callers must check for null; the exception itself is discarded.
                return null;
            }
        }

        /// <summary>Corridas (lotes) de un folio de corte; null si la consulta falla.</summary>
        public DataTable GetCorridasByFolio(int folioCorte)
        {
            try
            {
                // FolioCorte is returned as text rather than as its numeric type.
                return DbHelper.GetTable(
                    @"SELECT CAST(FolioCorte AS varchar(20)) AS ""FolioCorte"", Fecha_Corte AS ""Fecha_Corte"", Nombre_Productor AS ""Nombre_Productor"",
                             Nombre_Huerto AS ""Nombre_Huerto"", Registro_Huerto AS ""Registro_Huerto"", Id_Palletizado AS ""Id_Palletizado"",
                             Fecha_Lote_Corrida AS ""Fecha_Lote_Corrida""
                      FROM ACO_Corridas WHERE FolioCorte = @folioCorte ORDER BY Id_Palletizado",
                    new { folioCorte });
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool DeleteOrdenTramite(int idFolioTramite)
        {
            try
            {
                // True only when at least one row was deleted; an unknown id gives false, just as
                // a failed command does.
                return DbHelper.Execute("DELETE FROM ACO_FolioTramite WHERE Id_FolioTramite = @idFolioTramite", new { idFolioTramite }) > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Ruta completa del archivo (ticket) de una orden de trámite.</summary>
        public string GetRutaArchivoFolio(int idFolioTramite)
        {
            // There is no try block here, so database errors reach the caller; no matching order
            // gives null. A DBNull folder or file name becomes an empty string before
            // Path.Combine.
            var table = DbHelper.GetTable("SELECT Ruta_Archivo, Nombre_Archivo FROM ACO_FolioTramite WHERE Id_FolioTramite = @idFolioTramite", new { idFolioTramite });
            return table.Rows.Count == 0 ? null : Path.Combine(table.Rows[0]["Ruta_Archivo"].ToString(), table.Rows[0]["Nombre_Archivo"].ToString());
        }

        /// <summary>Da a las corridas del folio de corte el siguiente folio aprobado y lo devuelve.</summary>
        public int UpdateLotesTable(int folio)
        {
            using var connection = DbHelper.GetConnection();
            using var transaction = connection.BeginTransaction();
            // The read and the write share one transaction. The next number is the largest
            // Folio_Aprobado plus one, or 1 when no corrida has one yet; with a maximum of 41,
            // every corrida of the folio gets 42.
            int newFolio = Convert.ToInt32(DbHelper.CreateCommand(connection, "SELECT COALESCE(MAX(Folio_Aprobado), 0) + 1 FROM ACO_Corridas", null, transaction).ExecuteScalar());
            DbHelper.CreateCommand(connection, "UPDATE ACO_Corridas SET Folio_Aprobado = @newFolio WHERE FolioCorte = @folio", new { newFolio, folio }, transaction).ExecuteNonQuery();
            // If either command throws, the transaction is disposed uncommitted and rolled back.
            // The number is committed and returned even when no corrida has that FolioCorte.
            transaction.Commit();
            return newFolio;
        }

        public void ApproveFolio(int idFolioTramite, int newFolio)
        {
            // Marks the order approved and stores the number it receives; it returns nothing and
            // lets errors propagate.
            DbHelper.Execute("UPDATE ACO_FolioTramite SET IsAprobado = 1, Estatus = 'Aprobado', Folio_Aprobado = @newFolio WHERE Id_FolioTramite = @idFolioTramite",
                new { idFolioTramite, newFolio });
        }

        public bool AgregarAjusteCatalogo(string nombre)
        {
            try
            {
                // False on any failure, including an error the database raises for the name.
                return DbHelper.Execute("INSERT INTO Costos_CatalogoAjustes (nombre) VALUES (@nombre)", new { nombre }) > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Archivos que el beneficiario subió para la determinación.</summary>
        public DataTable GetArchivosDeterminacion(int idDeterminacion, int idBeneficiario)
        {
            // COALESCE maps a null Provider_ID to 0, so idBeneficiario 0 selects the files that
            // are not tied to any provider.
            return DbHelper.GetTable(
                @"SELECT Id_Archivo AS ""Id_Archivo"", Nombre_Archivo AS ""Nombre_Archivo"", Tipo_Archivo AS ""Tipo_Archivo"",
                         Validacion AS ""Validacion"", Ruta_Archivo AS ""Ruta_Archivo""
                  FROM ACO_ArchivosDeterminacion
                  WHERE Id_Determinacion = @idDeterminacion AND COALESCE(Provider_ID, 0) = @idBeneficiario ORDER BY Id_Archivo",
                new { idDeterminacion, idBeneficiario });
        }

        /// <summary>Archivos extra del expediente (el expediente es la determinación).</summary>
        public DataTable GetArchivosExpediente(int groupFileId)
        {
            // The aliases contain spaces and become the column headers of the returned table.
            return DbHelper.GetTable(
                @"SELECT Nombre_Archivo AS ""Nombre de Archivo"", Tipo AS ""Tipo"" FROM ACO_ArchivosExpediente
                  WHERE Id_Determinacion = @groupFileId ORDER BY Id_ArchivoExpediente",
                new { groupFileId });
        }

        /// <summary>Registra un archivo extra en el expediente de la determinación de la factura.</summary>
        public bool InsertFileExtra(string nombre, int xmlId, int idUser, string extension)
        {
            try
            {
                // The INSERT takes Id_Determinacion from the determination of invoice xmlId. An
                // invoice with no determination inserts nothing and returns false, and several
                // determinations would insert one row each.
                return DbHelper.Execute(
                    @"INSERT INTO ACO_ArchivosExpediente (Id_Determinacion, Nombre_Archivo, Tipo, IdUserCreated)
                      SELECT CtrlLotesDebt_Id, @nombre, @extension, @idUser FROM FIN_CtrlLotesDebt WHERE Xml_Id = @xmlId",
                    new { nombre, extension, idUser, xmlId }) > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Conceptos comerciales de proveedores cargados a los lotes dados.</summary>
        public DataTable LoadDataComercial(List<int> lotes)
        {
            var result = new DataTable();
            // Runs one query per lote. Merge appends the rows and takes its columns from the first
            // result, so an empty list gives a table with no columns. A null list throws, since
            // there is no try block.
            foreach (int lote in lotes)
            {
                result.Merge(DbHelper.GetTable(
                    @"SELECT Codigo_Proveedor AS ""Codigo_Proveedor"", Nombre AS ""Nombre"", Fecha AS ""Fecha"", Lote AS ""Lote"", Concepto AS ""Concepto"",
                             Saldo_Documento AS ""Saldo_Documento"", PrecioKilo AS ""PrecioKilo"", KilosTotales AS ""KilosTotales""
                      FROM ACO_ConceptosComerciales WHERE Lote = @lote ORDER BY Codigo_Proveedor, Fecha",
                    new { lote }));
            }
            return result;
        }

        /// <summary>Tickets (archivos de las órdenes de trámite) de los lotes de una determinación.</summary>
        public DataTable GetTicketsDeterminacion(int idDeterminacion)
        {
            // Goes from the orders to their corridas by folio, then to the lots of the
            // determination. DISTINCT keeps one row per order when several of its corridas fall in
            // the determination.
            return DbHelper.GetTable(
                @"SELECT DISTINCT t.Folio AS ""Folio"", t.Ruta_Archivo AS ""Ruta Archivo"", t.Nombre_Archivo AS ""Nombre Archivo""
                  FROM ACO_FolioTramite t
                  JOIN ACO_Corridas c ON c.FolioCorte = t.Folio
                  JOIN Costo_General g ON g.Id_Palletizado = c.Id_Palletizado
                  WHERE g.CtrlLotesDebt_Id = @idDeterminacion AND t.Nombre_Archivo IS NOT NULL",
                new { idDeterminacion });
        }

        /// <summary>Determinaciones de una cartera con la factura y el nombre de su beneficiario.</summary>
        public DataTable GetDeterminacionesBeneficiario(int walletId)
        {
            // The LEFT JOIN keeps determinations with no matching invoice and leaves Beneficiario
            // and Factura null for them.
            return DbHelper.GetTable(
                @"SELECT d.CtrlLotesDebt_Id AS ""CtrlLotesDebt_Id"", d.Xml_Id AS ""Xml_Id"", d.Fecha AS ""Fecha"", x.ProviderName AS ""Beneficiario"",
                         x.Folio AS ""Factura"", d.Description AS ""Description"", d.TotalPagar AS ""TotalPagar"", d.TotalPagarDescuento AS ""TotalPagarDescuento""
                  FROM FIN_CtrlLotesDebt d LEFT JOIN FIN_Xml x ON x.Xml_Id = d.Xml_Id
                  WHERE d.Wallet_ID = @walletId ORDER BY d.Fecha DESC, d.CtrlLotesDebt_Id DESC",
                new { walletId });
        }

        /// <summary>
        /// Las cinco tablas de la hoja DETERMINACIÓN en el orden de ExportarDeterminacion: lotes (B:S), resumen de lotes
        /// (L:Q), categorías de pago (T:U), incidencias (D:F) y bonificaciones (H:Q). Con bonificaciones y sin incidencias, éstas
        /// llevan una fila en cero para que las bonificaciones no tomen su lugar; la fecha de las bonificaciones va como texto
        /// dd/MM/yyyy, porque la hoja sólo da formato de fecha a la columna B.
        /// </summary>
        public List<DataTable> GetTablasDeterminacion(int idDeterminacion)
        {
            // Incidencias and bonificaciones per lot come from correlated sums that give 0 when
            // the lot has none.
            var lotes = DbHelper.GetTable(
                @"SELECT g.Fecha AS ""FECHA"", g.Id_Palletizado AS ""LOTE"", g.Productor AS ""PRODUCTOR"", g.Huerto AS ""HUERTO"", g.Acopio AS ""ACOPIO"",
                         g.Pesada1 AS ""PESADA 1"", g.Pesada2 AS ""PESADA 2"", g.Pesada3 AS ""PESADA 3"", g.KgDese AS ""DESECHO(KG)"",
                         g.KgDesh AS ""DESHIDRATADO(KG)"", g.KgGolp AS ""GOLPEADO(KG)"", g.KgMarc AS ""MARCADO(KG)"", g.KgMues AS ""MUESTRA(KG)"",
                         g.DiscountTrash AS ""BASURA"", g.TotalPagarImporteMX AS ""SUBTOTAL"", g.TotalPagar AS ""TOTAL"",
                         COALESCE((SELECT SUM(a.Importe) FROM Costos_AjustesDeterminacion a
                                   WHERE a.Id_Determinacion = g.CtrlLotesDebt_Id AND a.Lote = g.Id_Palletizado), 0) AS ""INCIDENCIAS"",
                         COALESCE((SELECT SUM(b.Kilos * b.Precio) FROM ACO_BonificacionesLote b WHERE b.Id_Palletizado = g.Id_Palletizado), 0) AS ""BONIFICACIONES""
                  FROM Costo_General g WHERE g.CtrlLotesDebt_Id = @idDeterminacion ORDER BY g.Id_Palletizado",
                new { idDeterminacion });

            // Grouping by determination gives one totals row, or no row at all when the
            // determination has no lots.
            var resumen = DbHelper.GetTable(
                @"SELECT SUM(KgGolp) AS ""GOLPEADO(KG)"", SUM(KgMarc) AS ""MARCADO(KG)"", SUM(KgMues) AS ""MUESTRA(KG)"",
                         SUM(DiscountTrash) AS ""BASURA"", SUM(TotalPagarImporteMX) AS ""SUBTOTAL"", SUM(TotalPagar) AS ""TOTAL""
                  FROM Costo_General WHERE CtrlLotesDebt_Id = @idDeterminacion GROUP BY CtrlLotesDebt_Id",
                new { idDeterminacion });

            // The columns carry no aliases because they are read by position, in the order of
            // nombres below.
            var importes = DbHelper.GetTable(
                @"SELECT d.TotalPagar,
                         COALESCE((SELECT SUM(g.DiscountTrash) FROM Costo_General g WHERE g.CtrlLotesDebt_Id = d.CtrlLotesDebt_Id), 0),
                         COALESCE((SELECT SUM(a.Importe) FROM Costos_AjustesDeterminacion a WHERE a.Id_Determinacion = d.CtrlLotesDebt_Id), 0),
                         COALESCE((SELECT SUM(b.Kilos * b.Precio) FROM ACO_BonificacionesLote b
                                   JOIN Costo_General g ON g.Id_Palletizado = b.Id_Palletizado WHERE g.CtrlLotesDebt_Id = d.CtrlLotesDebt_Id), 0),
                         COALESCE((SELECT SUM(p.Descuento) FROM Costos_DescProductor p
                                   JOIN Costo_General g ON g.Id_Palletizado = p.Id_Paletizado WHERE g.CtrlLotesDebt_Id = d.CtrlLotesDebt_Id), 0),
                         d.TotalPagarDescuento
                  FROM FIN_CtrlLotesDebt d WHERE d.CtrlLotesDebt_Id = @idDeterminacion",
                new { idDeterminacion });
            var categorias = new DataTable();
            categorias.Columns.Add("CATEGORIA", typeof(string));
            categorias.Columns.Add("IMPORTE", typeof(decimal));
            // There is exactly one row only when the determination exists; otherwise categorias is
            // returned with its two columns and no rows.
            if (importes.Rows.Count == 1)
            {
                string[] nombres = { "SUB-TOTAL", "BASURA", "INCIDENCIAS", "BONIFICACIONES", "DESCUENTOS PRODUCTOR", "TOTAL A PAGAR" };
                for (int i = 0; i < nombres.Length; i++)
                {
                    // Row i pairs name i with column i, so SUB-TOTAL takes d.TotalPagar and TOTAL
                    // A PAGAR takes d.TotalPagarDescuento.
                    categorias.Rows.Add(nombres[i], Convert.ToDecimal(importes.Rows[0][i]));
                }
            }

            var incidencias = DbHelper.GetTable(
                @"SELECT Lote AS ""LOTE"", Descripcion AS ""DESCRIPCION"", Importe AS ""IMPORTE"" FROM Costos_AjustesDeterminacion
                  WHERE Id_Determinacion = @idDeterminacion ORDER BY Lote, Id_Descuento",
                new { idDeterminacion });

            var bonificaciones = DbHelper.GetTable(
                @"SELECT g.Fecha AS ""FECHA"", g.Id_Palletizado AS ""LOTE"", g.Productor AS ""PRODUCTOR"", g.Huerto AS ""HUERTO"", g.Acopio AS ""ACOPIO"",
                         g.TotalPagar AS ""TOTAL LOTE"", b.Descripcion AS ""BONIFICACION"", b.Kilos AS ""KILOS"", b.Precio AS ""PRECIO"",
                         b.Kilos * b.Precio AS ""IMPORTE""
                  FROM ACO_BonificacionesLote b JOIN Costo_General g ON g.Id_Palletizado = b.Id_Palletizado
                  WHERE g.CtrlLotesDebt_Id = @idDeterminacion ORDER BY g.Id_Palletizado, b.Id_BonificacionLote",
                new { idDeterminacion });
            if (incidencias.Rows.Count == 0 && bonificaciones.Rows.Count > 0)
            {
                // The placeholder row has a null LOTE and an amount of 0.
                incidencias.Rows.Add(DBNull.Value, "SIN INCIDENCIAS", 0m);
            }
            // Clone copies only the schema, and the FECHA type can still change because the clone
            // has no rows yet.
            var bonos = bonificaciones.Clone();
            bonos.Columns["FECHA"].DataType = typeof(string);
            foreach (DataRow row in bonificaciones.Rows)
            {
                var valores = row.ItemArray;
                // Items keep the column order of the query, so item 0 is FECHA; it is replaced by
                // its text before the row is added.
                valores[0] = ((DateTime)valores[0]).ToString("dd/MM/yyyy");
                bonos.Rows.Add(valores);
            }

            // The list order is the order given in the summary above; reordering it changes which
            // range each table goes to.
            return new List<DataTable> { lotes, resumen, categorias, incidencias, bonos };
        }

        public static bool LoteBelongsToDetermination(int idDetermination, int lote)
        {
            // True when Costo_General lists the lot under that determination at least once.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM Costo_General WHERE CtrlLotesDebt_Id = @idDetermination AND Id_Palletizado = @lote",
                new { idDetermination, lote })) > 0;
        }

        /// <summary>Guarda una incidencia del lote y devuelve su Id_Descuento, o -1 si no se pudo guardar.</summary>
        public static int AddAjusteDeterminacion(int idDetermination, string descripcion, double importe, int lote, string comentario)
        {
            try
            {
                // The double amount is converted to decimal before binding. DbHelper.Insert opens
                // its own connection and returns the generated id.
                return DbHelper.Insert(
                    @"INSERT INTO Costos_AjustesDeterminacion (Id_Determinacion, Lote, Descripcion, Comentario, Importe)
                      VALUES (@idDetermination, @lote, @descripcion, @comentario, @importe)",
                    new { idDetermination, lote, descripcion, comentario, importe = (decimal)importe });
            }
            catch (Exception)
            {
                // Any failure, including a failed conversion of importe, yields -1.
                return -1;
            }
        }

        /// <summary>Kilos, precio e importe de una bonificación de un lote.</summary>
        public static DataTable GetDataKgsLote(int lote, string descripcion)
        {
            // The database computes Kilos * Precio per row, and every bonification with that
            // description for the lot is returned.
            return DbHelper.GetTable(
                @"SELECT Kilos AS ""Kilos"", Precio AS ""Precio"", Kilos * Precio AS ""Importe"" FROM ACO_BonificacionesLote
                  WHERE Id_Palletizado = @lote AND Descripcion = @descripcion",
                new { lote, descripcion });
        }

        /// <summary>Id de la determinación de la factura y del beneficiario (proveedor) de esa factura; vacía si no hay.</summary>
        public static List<int> GetIdDeterminacionBeneficiario(int xmlId)
        {
            // The inner JOIN requires the invoice row, so a determination without one is not
            // found; a null Provider_ID becomes 0.
            var table = DbHelper.GetTable(
                @"SELECT d.CtrlLotesDebt_Id, COALESCE(x.Provider_ID, 0) FROM FIN_CtrlLotesDebt d JOIN FIN_Xml x ON x.Xml_Id = d.Xml_Id
                  WHERE d.Xml_Id = @xmlId",
                new { xmlId });
            // Only the first row is used: item 0 is the determination id and item 1 the provider
            // id. When nothing matches, the list is empty.
            return table.Rows.Count == 0 ? new List<int>() : new List<int> { Convert.ToInt32(table.Rows[0][0]), Convert.ToInt32(table.Rows[0][1]) };
        }

        /// <summary>Carpeta de los archivos extra de los expedientes: el ajuste ExpedientesDeterminaciones.</summary>
        public static string GetPathFileBeneficiary()
        {
            // Null when the setting is missing from the configuration.
            return ConfigurationManager.AppSettings["ExpedientesDeterminaciones"];
        }
    }
}
