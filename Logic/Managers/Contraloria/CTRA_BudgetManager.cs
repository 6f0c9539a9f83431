/*
 * Manages budget accounts, budgeted and spent amounts, notes, authorizations and their log through
 * DbHelper on the default connection. The instance methods run their work through BaseManager.Run,
 * which records Success and Message and turns a failure into the default result, usually null; the
 * two static methods let exceptions through. UpdateBudgetedAccount and InsertMultiple keep all
 * their commands on one connection and transaction and commit only at the end, so a throw rolls
 * everything back. GetBudgetAdvance builds its SQL by applying one template to two tables.
 */
using System.Data;
using Logic.Database;
using Logic.Models.Contraloria;
using OfficeOpenXml;

namespace Logic.Managers.Contraloria
{
    /// <summary>
    /// Presupuestos: catálogo de cuentas, importes presupuestados y ejercidos, notas, autorizaciones y bitácora.
    /// Los importes van por cuenta de mayor (TypeAccount 2) y segmento; la cuenta maestra es el padre de la de mayor.
    /// </summary>
    public class CTRA_BudgetManager : BaseManager<BudgetedAccounts>
    {
        /// <summary>
        /// Static and outside Run, so errors propagate. Lists only the active children of idParent
        /// that have the given type, ordered by code.
        /// </summary>
        public static DataTable GetBudgets(int idParent, int typeAccount)
        {
            return DbHelper.GetTable(@"SELECT IdBudgetAccount AS ""IdBudget"", TypeAccount AS ""typeAccount"",
                    IdParentBudgetAccount AS ""IdParentBudgetAccount"", Name AS ""Name"", Code AS ""Code"", Description AS ""Description""
                FROM CTRA_BudgetAccount
                WHERE IdParentBudgetAccount = @idParent AND TypeAccount = @typeAccount AND Active = 1
                ORDER BY Code", new { idParent, typeAccount });
        }

        public static bool DisableBudgets(int idBudgetAccount, int typeAccount)
        {
            // Soft delete: the account stays in the table with Active = 0. True means a row
            // matched both the id and the type.
            return DbHelper.Execute("UPDATE CTRA_BudgetAccount SET Active = 0 WHERE IdBudgetAccount = @idBudgetAccount AND TypeAccount = @typeAccount",
                new { idBudgetAccount, typeAccount }) > 0;
        }

        public void Insert(BudgetAccount budget)
        {
            // On failure, Success is false and Message holds the error text; InsertedId is not set
            // here.
            Run(() =>
            {
                DbHelper.Execute(@"INSERT INTO CTRA_BudgetAccount (TypeAccount, IdParentBudgetAccount, Code, Name, Description)
                    VALUES (@TypeAccount, @IdParentBudgetAccount, @Code, @Name, @Description)",
                    new { budget.TypeAccount, budget.IdParentBudgetAccount, budget.Code, budget.Name, budget.Description });
            });
        }

        public void Update(BudgetAccount budget)
        {
            Run(() =>
            {
                // Only the code, name and description change; the type and the parent stay as they
                // are.
                DbHelper.Execute(@"UPDATE CTRA_BudgetAccount SET Code = @Code, Name = @Name, Description = @Description
                    WHERE IdBudgetAccount = @IdBudgetAccount",
                    new { budget.Code, budget.Name, budget.Description, budget.IdBudgetAccount });
            });
        }

        public DataTable GetBusinessUnits()
        {
            // Null when the query fails, with the reason in Message.
            return Run(() => DbHelper.GetTable(@"SELECT IdBusinessUnit AS ""IdUnidadNegocio"", Name AS ""Nombre""
                FROM CTRA_BusinessUnit ORDER BY Name"));
        }

        /// <summary>
        /// Presupuesto y ejercido por año y mes, agrupados por cuenta maestra (1), de mayor (2) o segmento (4).
        /// Los filtros en 0 no filtran. Columnas: Id, Codigo, Nombre, Anio, Mes, Presupuesto, Ejercido.
        /// </summary>
        public DataTable GetBudgetAdvance(int grouping, int yearInit, int yearEnd, int idAccount, int idBudgetAccountM, int idSegment, int idUnidadNegocio)
        {
            // grouping picks the table alias whose code and name label each row: 1 uses the master
            // account ms, 2 the major account mj, and 4 the segment s with s.IdSegment as Id.
            string alias = grouping switch { 1 => "ms", 2 => "mj", _ => "s" };
            string id = grouping == 4 ? "s.IdSegment" : alias + ".IdBudgetAccount";
            // Only the aliases and the two column expressions are written into the text; the
            // filter values stay as parameters, and a filter set to 0 disables its condition.
            string select(string table, string presupuesto, string ejercido) => $@"
                SELECT {id} AS ""Id"", {alias}.Code AS ""Codigo"", {alias}.Name AS ""Nombre"", t.Anio AS ""Anio"", t.Mes AS ""Mes"",
                    {presupuesto} AS ""Presupuesto"", {ejercido} AS ""Ejercido""
                FROM {table} t
                JOIN CTRA_BudgetAccount mj ON mj.IdBudgetAccount = t.IdBudgetAccount
                JOIN CTRA_BudgetAccount ms ON ms.IdBudgetAccount = mj.IdParentBudgetAccount
                JOIN CTRA_Segment s ON s.IdSegment = t.IdSegment
                WHERE t.Anio BETWEEN @yearInit AND @yearEnd
                    AND (@idAccount = 0 OR ms.IdBudgetAccount = @idAccount)
                    AND (@idBudgetAccountM = 0 OR mj.IdBudgetAccount = @idBudgetAccountM)
                    AND (@idSegment = 0 OR s.IdSegment = @idSegment)
                    AND (@idUnidadNegocio = 0 OR s.IdBusinessUnit = @idUnidadNegocio)
                GROUP BY {id}, {alias}.Code, {alias}.Name, t.Anio, t.Mes";
            // UNION ALL stacks budget rows, with Ejercido 0, on top of movement rows, with
            // Presupuesto 0. A month with both yields two rows for one Id: 1000 budgeted and 600
            // spent come back as (1000, 0) and (0, 600), and the caller must add them.
            string sql = select("CTRA_BudgetAmount", "SUM(t.Importe)", "CAST(0 AS decimal(18,2))")
                + " UNION ALL " + select("CTRA_BudgetMovement", "CAST(0 AS decimal(18,2))", "SUM(t.Importe)");
            return Run(() => DbHelper.GetTable(sql, new { yearInit, yearEnd, idAccount, idBudgetAccountM, idSegment, idUnidadNegocio }));
        }

        /// <summary>Movimientos ejercidos con los mismos filtros que GetBudgetAdvance.</summary>
        public DataTable GetMovements(int yearInit, int yearEnd, int idAccount, int idBudgetAccountM, int idSegment, int idUnidadNegocio)
        {
            // Here idAccount is matched against mj.IdParentBudgetAccount, the same master account
            // that GetBudgetAdvance reaches through ms.
            return Run(() => DbHelper.GetTable(@"
                SELECT t.Fecha AS ""Fecha"", t.Mes AS ""Mes"", mj.Name AS ""Cuenta"", s.Name AS ""Segmento"", t.Concepto AS ""Concepto"", t.Importe AS ""Importe""
                FROM CTRA_BudgetMovement t
                JOIN CTRA_BudgetAccount mj ON mj.IdBudgetAccount = t.IdBudgetAccount
                JOIN CTRA_Segment s ON s.IdSegment = t.IdSegment
                WHERE t.Anio BETWEEN @yearInit AND @yearEnd
                    AND (@idAccount = 0 OR mj.IdParentBudgetAccount = @idAccount)
                    AND (@idBudgetAccountM = 0 OR mj.IdBudgetAccount = @idBudgetAccountM)
                    AND (@idSegment = 0 OR s.IdSegment = @idSegment)
                    AND (@idUnidadNegocio = 0 OR s.IdBusinessUnit = @idUnidadNegocio)
                ORDER BY t.Fecha", new { yearInit, yearEnd, idAccount, idBudgetAccountM, idSegment, idUnidadNegocio }));
        }

        public DataTable GetNotes(List<int> ids)
        {
            // ids must hold at least three values, mapped to Id1, Id2 and Id3; a shorter list
            // fails inside Run and yields null. The newest notes come first.
            return Run(() => DbHelper.GetTable(@"SELECT Fecha AS ""Fecha"", Prioridad AS ""Prioridad"", Nota AS ""Nota""
                FROM CTRA_BudgetNote WHERE Id1 = @id1 AND Id2 = @id2 AND Id3 = @id3
                ORDER BY Fecha DESC, IdBudgetNote DESC", new { id1 = ids[0], id2 = ids[1], id3 = ids[2] }));
        }

        public void InsertNote(List<int> ids, string nota, int prioridad)
        {
            Run(() =>
            {
                // Uses the same three-key mapping as GetNotes, and stamps the note with local
                // time.
                DbHelper.Execute(@"INSERT INTO CTRA_BudgetNote (Id1, Id2, Id3, Nota, Prioridad, Fecha)
                    VALUES (@id1, @id2, @id3, @nota, @prioridad, @fecha)",
                    new { id1 = ids[0], id2 = ids[1], id3 = ids[2], nota, prioridad, fecha = DateTime.Now });
            });
        }

        /// <summary>Prioridad de la nota más reciente del renglón; 0 si no tiene notas.</summary>
        public int GetPriority(List<int> ids)
        {
            DataTable notes = GetNotes(ids);
            // Takes row 0 because GetNotes sorts the newest note first. A failed read gives null,
            // which ?. turns into 0. The call also overwrites Success and Message.
            return notes?.Rows.Count > 0 ? Convert.ToInt32(notes.Rows[0]["Prioridad"]) : 0;
        }

        /// <summary>Cuentas presupuestadas pendientes de autorizar.</summary>
        public List<BudgetedAccounts> GetBudgetedAccounts()
        {
            // A failed query makes Run return null, and the ?? at the end replaces it with an
            // empty list, so callers always get a list.
            return Run(() =>
            {
                DataTable table = DbHelper.GetTable(@"
                    SELECT b.IdBudgetedAccount, a.Name AS cuenta, s.Name AS segmento,
                        b.Anio, b.Mes, b.Importe, b.ImporteAutorizado, b.Autorizado
                    FROM CTRA_BudgetedAccount b
                    JOIN CTRA_BudgetAccount a ON a.IdBudgetAccount = b.IdBudgetAccount
                    JOIN CTRA_Segment s ON s.IdSegment = b.IdSegment
                    WHERE b.Autorizado = 0
                    ORDER BY b.Anio, b.Mes, a.Name");
                // Columns are read by position in the SELECT order, and Autorizado is true only
                // for the value 1.
                return table.AsEnumerable().Select(r => new BudgetedAccounts
                {
                    IdBudgetedAccount = Convert.ToInt32(r[0]),
                    BudgetAccount = r[1].ToString(),
                    Segmento = r[2].ToString(),
                    Anio = Convert.ToInt32(r[3]),
                    Mes = Convert.ToInt32(r[4]),
                    Importe = Convert.ToDouble(r[5]),
                    ImporteAutorizado = Convert.ToDouble(r[6]),
                    Autorizado = Convert.ToInt32(r[7]) == 1
                }).ToList();
            }) ?? new List<BudgetedAccounts>();
        }

        /// <summary>Guarda el importe autorizado y la autorización de la cuenta, y lo anota en la bitácora.</summary>
        public void UpdateBudgetedAccount(BudgetedAccounts account, int idUser)
        {
            Run(() =>
            {
                using var connection = DbHelper.GetConnection();
                using var transaction = connection.BeginTransaction();
                // The update and the log entry share one transaction, so a log entry is written
                // only for a change that was stored.
                int rows = DbHelper.CreateCommand(connection, @"UPDATE CTRA_BudgetedAccount
                    SET ImporteAutorizado = @importe, Autorizado = @autorizado, IdUsuarioAutoriza = @idUser
                    WHERE IdBudgetedAccount = @id",
                    new { importe = account.ImporteAutorizado, autorizado = account.Autorizado ? 1 : 0, idUser, id = account.IdBudgetedAccount },
                    transaction).ExecuteNonQuery();
                // An unknown id throws before the commit; disposing the transaction rolls it back,
                // and Run records the message.
                if (rows == 0)
                    throw new InvalidOperationException("No existe la cuenta presupuestada.");
                // The action text follows Autorizado. The detail formats the amount with N2 in the
                // current culture, so 1234.5 appears as 1,234.50 under an English culture.
                DbHelper.CreateCommand(connection, "INSERT INTO CTRA_BudgetLog (IdUsuario, Fecha, Accion, Detalle) VALUES (@idUser, @fecha, @accion, @detalle)",
                    new { idUser, fecha = DateTime.Now, accion = account.Autorizado ? "Autorización" : "Cambio de importe",
                        detalle = $"{account.BudgetAccount} / {account.Segmento} {account.Mes}/{account.Anio}: {account.ImporteAutorizado:N2}" },
                    transaction).ExecuteNonQuery();
                transaction.Commit();
            });
        }

        /// <summary>Bitácora desde (inclusive) hasta (exclusive).</summary>
        public DataTable GetLogs(DateTime desde, DateTime hasta)
        {
            // The range is half-open: a row stamped exactly at hasta is excluded.
            return Run(() => DbHelper.GetTable(@"SELECT Fecha AS ""Fecha"", IdUsuario AS ""Usuario"", Accion AS ""Accion"", Detalle AS ""Detalle""
                FROM CTRA_BudgetLog WHERE Fecha >= @desde AND Fecha < @hasta ORDER BY Fecha", new { desde, hasta }));
        }

        /// <summary>
        /// Importa el presupuesto de un departamento: la hoja (índice desde 0) trae un encabezado y por renglón
        /// Código de la cuenta de mayor, Código del segmento, Año, Mes e Importe. Cada renglón reemplaza el importe
        /// de su cuenta, segmento, año y mes. Todo o nada; devuelve los renglones importados.
        /// </summary>
        public DataTable InsertMultiple(string excelFilePath, int hoja)
        {
            return Run(() =>
            {
                // The check runs inside Run, so a missing file sets Success to false and returns
                // null instead of throwing.
                if (!File.Exists(excelFilePath))
                    throw new FileNotFoundException($"No existe el archivo {excelFilePath}");
                var result = new DataTable();
                result.Columns.Add("Codigo", typeof(string));
                result.Columns.Add("Segmento", typeof(string));
                result.Columns.Add("Anio", typeof(int));
                result.Columns.Add("Mes", typeof(int));
                result.Columns.Add("Importe", typeof(decimal));

                using var package = new ExcelPackage(new FileInfo(excelFilePath));
                package.Compatibility.IsWorksheets1Based = false;
                // With 1-based worksheets switched off on the line above, hoja 0 is the first
                // sheet.
                ExcelWorksheet sheet = package.Workbook.Worksheets[hoja];
                using var connection = DbHelper.GetConnection();
                using var transaction = connection.BeginTransaction();
                // Row 1 is the header. An empty sheet has no Dimension, so the loop is skipped and
                // the commit writes nothing.
                for (int r = 2; r <= (sheet.Dimension?.End.Row ?? 0); r++)
                {
                    string codigo = sheet.Cells[r, 1].Text.Trim();
                    // Rows with a blank code are skipped, so gaps between rows are allowed.
                    if (codigo == "") continue;
                    string segmento = sheet.Cells[r, 2].Text.Trim();
                    // An empty year, month or amount cell converts to 0 rather than failing; text
                    // that is not a number throws.
                    int anio = Convert.ToInt32(sheet.Cells[r, 3].Value);
                    int mes = Convert.ToInt32(sheet.Cells[r, 4].Value);
                    decimal importe = Convert.ToDecimal(sheet.Cells[r, 5].Value);

                    // A missing account or segment throws with the sheet row number. Nothing has
                    // been committed yet, so the rows already written in this import are rolled
                    // back.
                    object idAccount = DbHelper.CreateCommand(connection,
                        "SELECT IdBudgetAccount FROM CTRA_BudgetAccount WHERE Code = @codigo AND TypeAccount = 2 AND Active = 1",
                        new { codigo }, transaction).ExecuteScalar()
                        ?? throw new InvalidOperationException($"Renglón {r}: no existe la cuenta de mayor {codigo}");
                    object idSegment = DbHelper.CreateCommand(connection, "SELECT IdSegment FROM CTRA_Segment WHERE Code = @segmento",
                        new { segmento }, transaction).ExecuteScalar()
                        ?? throw new InvalidOperationException($"Renglón {r}: no existe el segmento {segmento}");

                    var values = new { idAccount = Convert.ToInt32(idAccount), idSegment = Convert.ToInt32(idSegment), anio, mes, importe };
                    // Deleting before inserting replaces any earlier amount for the same account,
                    // segment, year and month, so importing the same row twice leaves a single
                    // amount.
                    DbHelper.CreateCommand(connection, @"DELETE FROM CTRA_BudgetAmount
                        WHERE IdBudgetAccount = @idAccount AND IdSegment = @idSegment AND Anio = @anio AND Mes = @mes",
                        values, transaction).ExecuteNonQuery();
                    DbHelper.CreateCommand(connection, @"INSERT INTO CTRA_BudgetAmount (IdBudgetAccount, IdSegment, Anio, Mes, Importe)
                        VALUES (@idAccount, @idSegment, @anio, @mes, @importe)", values, transaction).ExecuteNonQuery();
                    result.Rows.Add(codigo, segmento, anio, mes, importe);
                }
                // Commits only after every row has passed. The returned table lists the imported
                // rows in sheet order.
                transaction.Commit();
                return result;
            });
        }
    }
}
