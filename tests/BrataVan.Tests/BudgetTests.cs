/*
 * Tests the budget catalog, the advance view model with its drill-down levels and Excel exports,
 * notes, authorization of budgeted accounts, and the import of amounts from a workbook. Setup
 * seeds one business unit with two master accounts, three majors, two segments, planned amounts in
 * CTRA_BudgetAmount and exercised movements in CTRA_BudgetMovement. The tests then trace those
 * numbers through each level. Codes carry a random suffix from U() so rows from earlier runs never
 * match.
 */
using System.Data;
using BrataVan.ViewModel.Contraloria;
using Logic.Database;
using Logic.Managers.Contraloria;
using Logic.Models.Contraloria;
using OfficeOpenXml;
using Xunit;

namespace BrataVan.Tests;

public class BudgetTests
{
    /// <summary>
    /// The "N" format has no hyphens, so the first 8 characters are hex digits that make codes and
    /// names unique per call.
    /// </summary>
    static string U() => Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// Type 1 is used for masters with parent 0 and type 2 for majors under a master's id.
    /// </summary>
    static int Account(int type, int parent, string code) =>
        DbHelper.Insert("INSERT INTO CTRA_BudgetAccount (TypeAccount, IdParentBudgetAccount, Code, Name) VALUES (@type, @parent, @code, @name)",
            new { type, parent, code, name = "Cuenta " + code });

    static int Segment(int unit, string code) =>
        DbHelper.Insert("INSERT INTO CTRA_Segment (IdBusinessUnit, Code, Name) VALUES (@unit, @code, @name)", new { unit, code, name = "Seg " + code });

    /// <summary>
    /// Any table name other than "CTRA_BudgetAmount" writes a movement with concept 'Pago' dated
    /// the 5th of the given month.
    /// </summary>
    static void Amount(string table, int account, int segment, int anio, int mes, decimal importe) =>
        DbHelper.Execute(table == "CTRA_BudgetAmount"
                ? "INSERT INTO CTRA_BudgetAmount (IdBudgetAccount, IdSegment, Anio, Mes, Importe) VALUES (@account, @segment, @anio, @mes, @importe)"
                : "INSERT INTO CTRA_BudgetMovement (IdBudgetAccount, IdSegment, Anio, Mes, Fecha, Concepto, Importe) VALUES (@account, @segment, @anio, @mes, @fecha, 'Pago', @importe)",
            new { account, segment, anio, mes, importe, fecha = new DateTime(anio, mes, 5) });

    /// <summary>Unidad con masters M (mayores A, B) y N (mayor C), segmentos S1 y S2, y sus importes de 2031-2032.</summary>
    static (int unit, int m, int n, int a, int s1) Setup()
    {
        int unit = DbHelper.Insert("INSERT INTO CTRA_BusinessUnit (Name) VALUES (@name)", new { name = "UN " + U() });
        string u = U();
        int m = Account(1, 0, "1" + u), n = Account(1, 0, "2" + u);
        int a = Account(2, m, "1A" + u), b = Account(2, m, "1B" + u), c = Account(2, n, "2C" + u);
        int s1 = Segment(unit, "S1" + u), s2 = Segment(unit, "S2" + u);
        // A/S1 has 100 in January and 50 in February, and 999 in March that counts only when the
        // whole year is selected.
        Amount("CTRA_BudgetAmount", a, s1, 2031, 1, 100);
        Amount("CTRA_BudgetAmount", a, s1, 2031, 2, 50);
        Amount("CTRA_BudgetAmount", a, s1, 2031, 3, 999);
        // B sits in the other segment, so it adds to master M but not to segment S1.
        Amount("CTRA_BudgetAmount", b, s2, 2031, 1, 200);
        Amount("CTRA_BudgetAmount", c, s1, 2031, 2, 300);
        // The single 2032 amount fills the second year's columns.
        Amount("CTRA_BudgetAmount", a, s1, 2032, 1, 10);
        // Exercised A/S1 is 80 in January and 500 in March; C/S1 is 330 in February, more than its
        // budget of 300.
        Amount("CTRA_BudgetMovement", a, s1, 2031, 1, 80);
        Amount("CTRA_BudgetMovement", a, s1, 2031, 3, 500);
        Amount("CTRA_BudgetMovement", c, s1, 2031, 2, 330);
        return (unit, m, n, a, s1);
    }

    /// <summary>
    /// Compares string forms so an int id matches whatever numeric type the column holds; Single
    /// throws if no row or more than one row matches.
    /// </summary>
    static DataRow Row(DataTable table, string column, object id) =>
        table.Rows.Cast<DataRow>().Single(r => r[column].ToString() == id.ToString());

    [Fact]
    public void Catalog_InsertsEditsListsAndDisablesAccounts()
    {
        var manager = new CTRA_BudgetManager();
        string code = "M" + U();
        manager.Insert(new BudgetAccount { TypeAccount = 1, Code = code, Name = "Maestra" });
        // Insert returns nothing, so the id is read back by the unique code.
        int master = Convert.ToInt32(DbHelper.Scalar("SELECT IdBudgetAccount FROM CTRA_BudgetAccount WHERE Code = @code", new { code }));
        manager.Insert(new BudgetAccount { TypeAccount = 2, IdParentBudgetAccount = master, Code = "A", Name = "Mayor" });
        int major = Convert.ToInt32(DbHelper.Scalar("SELECT IdBudgetAccount FROM CTRA_BudgetAccount WHERE IdParentBudgetAccount = @master", new { master }));
        // TypeAccount and the parent are not set here, and the assertions below show they keep
        // their stored values.
        manager.Update(new BudgetAccount { IdBudgetAccount = major, Code = "B", Name = "Mayor 2", Description = "Gastos" });
        Assert.True(manager.Success);

        // GetBudgets(0, 1) lists masters, and GetBudgets(master, 2) lists the majors under that
        // master.
        Assert.Contains(CTRA_BudgetManager.GetBudgets(0, 1).Rows.Cast<DataRow>(), r => Convert.ToInt32(r["IdBudget"]) == master);
        DataRow row = Assert.Single(CTRA_BudgetManager.GetBudgets(master, 2).Rows.Cast<DataRow>());
        Assert.Equal((major, 2, master, "Mayor 2", "B", "Gastos"), (Convert.ToInt32(row["IdBudget"]), Convert.ToInt32(row["typeAccount"]),
            Convert.ToInt32(row["IdParentBudgetAccount"]), row["Name"].ToString(), row["Code"].ToString(), row["Description"].ToString()));

        // With type 3 the call reports false for this major; with type 2 it reports true, and the
        // major then disappears from the listing.
        Assert.False(CTRA_BudgetManager.DisableBudgets(major, 3));
        Assert.True(CTRA_BudgetManager.DisableBudgets(major, 2));
        Assert.Empty(CTRA_BudgetManager.GetBudgets(master, 2).Rows);
    }

    [Fact]
    public void Advance_BudgetAgainstExercisedPerLevel_ForTheChosenMonthsAndYears()
    {
        var (unit, m, n, a, s1) = Setup();
        // Note keys are [master, major, segment], with 0 for unused levels; priority 2 comes back
        // in the TieneNota column.
        new CTRA_BudgetManager().InsertNote([m, 0, 0], "Revisar", 2);
        // SelectedMonth 2 counts January through February, so March amounts drop out of every
        // figure below.
        var vm = new BudgetAdvanceViewModel { IdUnidadNegocio = unit, YearInit = 2031, YearEnd = 2032, SelectedMonth = 2 };
        var changed = new List<string>();
        // Collects property names to prove that PageLoad raises PropertyChanged for the level 1
        // table.
        vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

        vm.PageLoad();
        Assert.Contains("PresupuestosTableLvl1", changed);
        DataTable lvl1 = vm.PresupuestosTableLvl1;
        // The three rows are M, N and the total row.
        Assert.Equal(3, lvl1.Rows.Count);
        DataRow master = Row(lvl1, "IdBudgetAccount", m);
        // For M, budget is A's 100 + 50 plus B's 200 = 350 and exercised is 80, so difference =
        // 270 and compliance = 80 / 350 as a double; 2032 shows the 10.
        Assert.Equal((150m + 200m, 80m, 270m, (double)(80m / 350m), 10m, 2), ((decimal)master["Presupuesto 2031"], (decimal)master["Ejercido 2031"],
            (decimal)master["Diferencia 2031"], (double)master["Cumplimiento 2031"], (decimal)master["Presupuesto 2032"], (int)master["TieneNota"]));
        // N has budget 300 and exercised 330, so overspending gives a negative difference of -30.
        Assert.Equal(-30m, Row(lvl1, "IdBudgetAccount", n)["Diferencia 2031"]);
        DataRow total = lvl1.Rows[2];
        // The total row is last and carries its label in column 1: budget 350 + 300 = 650,
        // exercised 80 + 330 = 410.
        Assert.Equal(("TOTAL", 650m, 410m), (total[1], total["Presupuesto 2031"], total["Ejercido 2031"]));

        // Drilling into M gives A, B and a total row, and A keeps its 150 for the two months.
        vm.SeedData((2, vm.Periods, 2031, 2031, m, 0, 0), 1);
        Assert.Equal(3, vm.PresupuestosTableLvl2.Rows.Count);
        Assert.Equal(150m, Row(vm.PresupuestosTableLvl2, "IdBudgetAccount", a)["Presupuesto 2031"]);

        // At the segment level for A, S1 shows the same 150 and 80; segment names start with "Seg
        // " from the Segment helper.
        vm.SeedData((4, vm.Periods, 2031, 2031, m, a, 0), 2);
        DataRow segment = Row(vm.PresupuestosTableLvl3, "id_departamento", s1);
        Assert.Equal(("Seg ", 150m, 80m), (segment["Segmento"].ToString()[..4], segment["Presupuesto 2031"], segment["Ejercido 2031"]));

        // Only the January movement of 80 falls in the chosen months; the March 500 is excluded.
        vm.SeedDetailsData((vm.Periods, 2031, 2031, m, a, s1), 3);
        DataRow movement = Assert.Single(vm.MovementsDetails.Rows.Cast<DataRow>());
        Assert.Equal((80m, "Pago"), (movement["Importe"], movement["Concepto"]));
    }

    [Fact]
    public void Advance_RankingFullYearAndEmptyPeriod()
    {
        var (unit, _, _, _, s1) = Setup();
        var vm = new BudgetAdvanceViewModel { IdUnidadNegocio = unit, YearInit = 2031, YearEnd = 2031 };
        vm.SetUnidadesNegocio();
        // The unit list starts with a "Todas" row with id 0 ahead of the real units.
        Assert.Equal((0, "Todas"), ((int)vm.UnidadesNegocio.Rows[0]["IdUnidadNegocio"], vm.UnidadesNegocio.Rows[0]["Nombre"]));
        Assert.Contains(vm.UnidadesNegocio.Rows.Cast<DataRow>(), r => (int)r["IdUnidadNegocio"] == unit);

        // Dragging Segmentos onto Cuentas maestras moves segments to the first grouping level,
        // keyed by id_departamento.
        vm.StartDrag("Segmentos");
        vm.DropItem("Cuentas maestras");
        Assert.Equal(new[] { "Segmentos", "Cuentas maestras", "Cuentas de mayor" }, vm.GetOrderItemsRanked());
        Assert.Equal("id_departamento", vm.GetNameIdByRanked(vm.GetOrderItemsRanked()[0]));

        // SelectedMonth is never set here, and the totals below cover all of 2031.
        vm.GetSelectedMoths();
        vm.PageLoad();
        DataRow segment = Row(vm.PresupuestosTableLvl1, "id_departamento", s1);
        // S1 across the year sums A's 100 + 50 + 999 and C's 300 = 1449 budget, and 80 + 500 + 330
        // = 910 exercised; B stays out because it is in S2.
        Assert.Equal((100m + 50m + 999m + 300m, 80m + 500m + 330m), (segment["Presupuesto 2031"], segment["Ejercido 2031"]));

        vm.YearInit = vm.YearEnd = 2099;
        vm.PageLoad();
        // A year range with no data yields one placeholder row, not an empty table.
        Assert.Equal("Sin registros", Assert.Single(vm.PresupuestosTableLvl1.Rows.Cast<DataRow>())[0]);
    }

    [Fact]
    public void Advance_ExportsTablesAndLogsToExcel()
    {
        var (unit, m, _, _, _) = Setup();
        var vm = new BudgetAdvanceViewModel { IdUnidadNegocio = unit, YearInit = 2031, YearEnd = 2031, SelectedMonth = 2 };
        vm.PageLoad();
        vm.SeedData((2, vm.Periods, 2031, 2031, m, 0, 0), 1);

        // With detail the export adds the level 2 sheet after Avance; without detail only Avance
        // is written.
        foreach (var (detalle, sheets) in new[] { (true, "Avance,Nivel 2"), (false, "Avance") })
        {
            string message = vm.ExportToExcel(detalle);
            // The message has the form "Archivo exportado: <path>", so removing the prefix leaves
            // the file path.
            string path = message.Replace("Archivo exportado: ", "");
            Assert.True(File.Exists(path), message);
            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                Assert.Equal(sheets, string.Join(",", package.Workbook.Worksheets.Select(w => w.Name)));
                // Scans the first 50 header cells: the export shows BudgetAccount and leaves out
                // the IdBudgetAccount key column.
                var header = package.Workbook.Worksheets.First().Cells[1, 1, 1, 50].Select(c => c.Text).ToList();
                Assert.Contains("BudgetAccount", header);
                Assert.DoesNotContain("IdBudgetAccount", header);
            }
            File.Delete(path);
        }

        string entry = "Bitácora " + U();
        DbHelper.Execute("INSERT INTO CTRA_BudgetLog (IdUsuario, Fecha, Accion, Detalle) VALUES (9, @fecha, 'Autorización', @entry)", new { fecha = DateTime.Now, entry });
        // ExportLogs takes yyyy-MM-dd bounds, and a range of today to today includes the entry
        // written a moment earlier.
        string today = DateTime.Today.ToString("yyyy-MM-dd");
        string logs = vm.ExportLogs(today, today).Replace("Archivo exportado: ", "");
        using (var package = new ExcelPackage(new FileInfo(logs)))
            Assert.Contains(package.Workbook.Worksheets.First().Cells.Select(c => c.Text), t => t == entry);
        File.Delete(logs);
        // A range with no entries returns a message instead of a file path.
        Assert.StartsWith("No hay registros", vm.ExportLogs("1990-01-01", "1990-01-02"));
    }

    [Fact]
    public void Notes_LatestNoteGivesThePriority()
    {
        // The random high ids make it unlikely that earlier runs left notes under the same key.
        List<int> ids = [Random.Shared.Next(1_000_000, int.MaxValue), Random.Shared.Next(1_000_000, int.MaxValue), 0];
        var manager = new CTRA_BudgetManager();
        // With no notes, the priority is 0.
        Assert.Equal(0, manager.GetPriority(ids));
        manager.InsertNote(ids, "Revisar", 1);
        manager.InsertNote(ids, "Resuelto", 3);
        // The latest note decides the priority, 3 instead of 1, while GetNotes keeps both notes
        // and lists the newest first.
        Assert.Equal(3, manager.GetPriority(ids));
        DataTable notes = manager.GetNotes(ids);
        Assert.Equal(("Resuelto", 2), (notes.Rows[0]["Nota"], notes.Rows.Count));
    }

    [Fact]
    public void Authorization_SavesTheAuthorizedAmountAndLogsIt()
    {
        var (_, _, _, a, s1) = Setup();
        int id = DbHelper.Insert("INSERT INTO CTRA_BudgetedAccount (IdBudgetAccount, IdSegment, Anio, Mes, Importe) VALUES (@a, @s1, 2031, 4, 500)", new { a, s1 });
        // The new row has no authorization yet, so GetBudgetedAccounts lists it as pending.
        BudgetedAccounts pending = new CTRA_BudgetManager().GetBudgetedAccounts().Single(b => b.IdBudgetedAccount == id);
        Assert.Equal(500, pending.Importe);
        pending.ImporteAutorizado = 450;
        pending.Autorizado = true;

        // User 77 is recorded as the authorizer and as the author of the log entry.
        var (message, success) = new EditBudgetAuthorizedViewModel(pending, 77).SaveBudgetedAccount();
        Assert.True(success, message);
        // Once authorized, the account leaves the pending list, and 450 replaces nothing in
        // Importe but is stored as ImporteAutorizado.
        Assert.DoesNotContain(new CTRA_BudgetManager().GetBudgetedAccounts(), b => b.IdBudgetedAccount == id);
        Assert.Equal(450m, DbHelper.Scalar("SELECT ImporteAutorizado FROM CTRA_BudgetedAccount WHERE IdBudgetedAccount = @id AND IdUsuarioAutoriza = 77", new { id }));
        Assert.Equal(1L, DbHelper.Scalar("SELECT COUNT(*) FROM CTRA_BudgetLog WHERE IdUsuario = 77 AND Detalle LIKE @d", new { d = pending.BudgetAccount + "%" }));

        // A BudgetedAccounts with no id is refused with a message and false.
        Assert.Equal(("No existe la cuenta presupuestada.", false), new EditBudgetAuthorizedViewModel(new BudgetedAccounts(), 77).SaveBudgetedAccount());
    }

    [Fact]
    public void DepartmentImport_StoresRowsAsBudgetAmounts_AllOrNothing()
    {
        string u = U();
        int major = Account(2, Account(1, 0, "M" + u), "C" + u);
        int unit = DbHelper.Insert("INSERT INTO CTRA_BusinessUnit (Name) VALUES ('UN')");
        Segment(unit, "S" + u);
        string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "budget.xlsx");
        // Each call rewrites the same file with a header row and the given data rows.
        void Write(params object[][] rows)
        {
            using var package = new ExcelPackage();
            var sheet = package.Workbook.Worksheets.Add("Hoja1");
            sheet.Cells["A1"].LoadFromArrays(new[] { new object[] { "Codigo", "Segmento", "Anio", "Mes", "Importe" } }.Concat(rows));
            package.SaveAs(new FileInfo(path));
        }
        object Total() => DbHelper.Scalar("SELECT SUM(Importe) FROM CTRA_BudgetAmount WHERE IdBudgetAccount = @major", new { major });
        var manager = new CTRA_BudgetManager();

        Write(["C" + u, "S" + u, 2031, 1, 100], ["C" + u, "S" + u, 2031, 2, 200]);
        DataTable imported = manager.InsertMultiple(path, 0);
        Assert.True(manager.Success, manager.Message);
        Assert.Equal(2, imported.Rows.Count);
        // Re-importing the same account, segment, year and month replaces the amounts: 150 + 200 =
        // 350, not 100 + 200 + 150 + 200 = 650.
        Write(["C" + u, "S" + u, 2031, 1, 150], ["C" + u, "S" + u, 2031, 2, 200]);
        manager.InsertMultiple(path, 0);
        Assert.Equal(350m, Total());

        // The second data row, row 3 counting the header, has an unknown code, so InsertMultiple
        // returns null, and the first row is not applied either: the total stays 350.
        Write(["C" + u, "S" + u, 2031, 1, 1], ["X" + u, "S" + u, 2031, 2, 1]);
        Assert.Null(manager.InsertMultiple(path, 0));
        Assert.Equal((false, $"Renglón 3: no existe la cuenta de mayor X{u}"), (manager.Success, manager.Message));
        Assert.Equal(350m, Total());

        // A file that is not a workbook fails, and a missing path gets its own message.
        File.WriteAllText(path, "no es un libro");
        manager.InsertMultiple(path, 0);
        Assert.False(manager.Success);
        manager.InsertMultiple(path + ".falta", 0);
        Assert.Equal((false, $"No existe el archivo {path}.falta"), (manager.Success, manager.Message));
    }
}
