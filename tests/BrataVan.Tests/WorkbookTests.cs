/*
 * Tests the Excel and PDF exports by running each one, capturing the file it saves and reading
 * cells back with EPPlus. Saved compares the matching files before and after the export, so
 * exactly one new file is picked up. It then deletes that file and the folder made for it.
 * Fixtures insert one-week periods and partly paid debts, plus determinations with a cost row.
 * Wallets 1 and 2 are expected to exist already as a pair. Rows finds the rows whose cell in a
 * column holds a given text and returns their first ten values.
 */
using System.ComponentModel;
using BrataVan.Helpers;
using Logic.Database;
using Logic.Managers;
using Logic.Managers.Acopio;
using Logic.Models;
using OfficeOpenXml;
using Xunit;

namespace BrataVan.Tests;

public class WorkbookTests
{
    /// <summary>
    /// A random start plus an atomic increment keeps folios unique within a run and unlikely to
    /// repeat across runs in one database.
    /// </summary>
    static int _n = Random.Shared.Next(1_000_000, 900_000_000);
    static string Folio() => "WB" + Interlocked.Increment(ref _n);

    // The helpers save under C:\... paths: on Linux a file named with backslashes in the current folder.
    // The shell opener may be missing (Win32Exception after the save): that is where the export ends here.
    static ExcelPackage Saved(string prefix, Action export)
    {
        // Matches file names beginning with the prefix in the current folder.
        string[] Files() => Directory.GetFiles(".").Where(f => Path.GetFileName(f).StartsWith(prefix)).ToArray();
        var before = Files();
        // Only Win32Exception is swallowed; any other failure of the export still fails the test.
        try { export(); } catch (Win32Exception) { }
        // The before snapshot excludes files left by earlier runs, so exactly one new file must
        // appear.
        var file = Assert.Single(Files().Except(before));
        // Loads from a copy of the bytes so the file can be deleted while the package is still
        // open.
        var package = new ExcelPackage(new MemoryStream(File.ReadAllBytes(file)));
        File.Delete(file);
        // Deletes the folder named by the prefix up to its last backslash, e.g. "C:\FlujoEfectivo"
        // for "C:\FlujoEfectivo\flujo_". Directory.Delete throws if it is missing, so the export
        // must have created it.
        Directory.Delete(prefix[..prefix.LastIndexOf('\\')]);
        return package;
    }

    /// <summary>
    /// Scans rows 1 to the sheet's last used row. The returned arrays are 0-based, so index 3 is
    /// column D, and numbers come back as double.
    /// </summary>
    static List<object[]> Rows(ExcelWorksheet sheet, int column, string key) =>
        Enumerable.Range(1, sheet.Dimension.End.Row).Where(r => sheet.Cells[r, column].Text == key)
            .Select(r => Enumerable.Range(1, 10).Select(c => sheet.Cells[r, c].Value).ToArray()).ToList();

    // The last row whose cell in the column holds the text, and the sheet's print area as A1:H9.
    static int Last(ExcelWorksheet sheet, int column, string key) => Enumerable.Range(1, sheet.Dimension.End.Row).Last(r => sheet.Cells[r, column].Text == key);
    static string PrintArea(ExcelWorksheet sheet) => $"{sheet.PrinterSettings.PrintArea.Start.Address}:{sheet.PrinterSettings.PrintArea.End.Address}";

    /// <summary>
    /// Inserted under company 1 with a logo file name for the export headers.
    /// </summary>
    static int Wallet(string name) => DbHelper.Insert("INSERT INTO FIN_Wallet (Name, Id_Empresa, MainPhoto) VALUES (@name, 1, 'logotipo.png')", new { name });

    static PeriodPayment Period(int walletId, DateTime date)
    {
        var manager = new FIN_PeriodPaymentManager();
        manager.Insert(new PeriodPayment { Wallet_ID = walletId, DateInit = date, DateEnd = date.AddDays(6), IdUserCreated = 1 });
        Assert.True(manager.Success, manager.Message);
        // Reads the period back so fields filled on insert, such as the week number, are present.
        return manager.Get(walletId, manager.InsertedId);
    }

    // A debt of the wallet with its provider's bank data, and a payment of part of it in the period.
    static string DebtPaid(int walletId, PeriodPayment period, decimal mxn, decimal usd, double paid)
    {
        // The provider's RFC is the folio, matching the invoice's ProviderRFC, so scheduled
        // payments pick up this provider's bank data. The MXN and USD CLABEs share one value.
        string folio = Folio();
        DbHelper.Execute("INSERT INTO UTIL_Provider (Wallet_ID, ProviderName, RFC, BankName, Clabe, BankNameUSD, ClabeUSD) VALUES (@walletId, @name, @folio, 'BANORTE', @clabe, 'CITI', @clabe)",
            new { walletId, name = "Prov " + folio, folio, clabe = "CLABE" + folio });
        // Pending starts equal to each total.
        int xml = DbHelper.Insert("INSERT INTO FIN_Xml (Wallet_ID, Folio, DateFactura, ProviderName, ProviderRFC, Moneda, TotalMXN, TotalUSD, PendingMXN, PendingUSD, ConceptCustom) " +
            "VALUES (@walletId, @folio, @date, @name, @folio, @moneda, @mxn, @usd, @mxn, @usd, 'Insumos')",
            new { walletId, folio, date = DateTime.Today, name = "Prov " + folio, moneda = mxn > 0 ? "MXN" : "USD", mxn, usd });
        var payments = new FIN_CtrlScheduledPaymentManager();
        // Pays in the invoice's currency. With mxn 1000 and paid 300 the payment is 300 MXN; with
        // mxn 0 the paid amount goes to USD.
        payments.InsertSpecialDebt(new List<Debt> { new() { Xml_Id = xml, Folio = folio, TotalMXN = mxn > 0 ? paid : 0, TotalUSD = mxn > 0 ? 0 : paid } }, 1, period.PeriodPayment_ID, "Abono");
        Assert.True(payments.Success, payments.Message);
        return folio;
    }

    [Fact]
    public void ExportCashFlow_WritesTheLiquidityWorkbook()
    {
        using var book = Saved(@"C:\FlujoEfectivo\flujo_", ExcelFlujoEfectivoHelper.ExportCashFlow);
        var sheet = book.Workbook.Worksheets["LIQUIDEZ"];
        Assert.Equal(("EMPRESA MODELO", "LIQUIDEZ REAL", "BANCOS"), (sheet.Cells["A1"].Text, sheet.Cells["A2"].Text, sheet.Cells["A4"].Text));
        // The label is matched in column D, and index 4 is column E of the last matching row. No
        // fixture is inserted, so the figure comes from the export's own data.
        Assert.Equal("21,399,243.38", Rows(sheet, 4, "LIQUIDEZ REAL").Last()[4]);
    }

    // Wallet 1 ("Cartera proveedores") pairs with wallet 2 ("Proveedores Pago"): both workbooks add the paired wallet's sheets.
    [Fact]
    public void ExportSaldosExcel_WritesTheDebtsAndScheduledPaymentsOfWalletOneAndItsPair()
    {
        // Wallet 2 gets a period with the same start, since the export looks up the paired
        // wallet's period by its dates.
        var period = Period(1, new DateTime(2026, 4, 6));
        string folio = DebtPaid(1, period, 1000, 0, 300), usd = DebtPaid(1, period, 0, 80, 80), paired = DebtPaid(2, Period(2, period.DateInit), 700, 0, 200);
        var payments = new FIN_CtrlScheduledPaymentManager().GetAllBy_v2(period.PeriodPayment_ID, 1);

        using var book = Saved(@"C:\SaldosProveedores\saldos_", () => ExcelFlujoEfectivoHelper.ExportSaldosExcel(
            new FIN_DebtManager().GetAllBy_v2(1), payments, new FIN_WalletManager().Get(1), period));

        var sheets = book.Workbook.Worksheets;
        // Two sheets for wallet 1 and two for its paired wallet.
        Assert.Equal(4, sheets.Count);
        // The folio sits in column B. Column D holds 300 paid and 700 still pending of the 1000
        // debt.
        Assert.Equal(new object[] { 300d, 700d }, Rows(sheets[0], 2, folio).Select(r => r[3]).OrderBy(v => v));
        // The USD debt, paid in full, shows 80 in column E.
        Assert.Equal(80d, Assert.Single(Rows(sheets[0], 2, usd))[4]);
        // Columns C to F of the second sheet: provider, amount paid, an empty cell and the payment
        // concept.
        Assert.Equal(new object[] { "Prov " + folio, 300d, "", "Abono" }, Assert.Single(Rows(sheets[1], 2, folio))[2..6]);
        // Paired wallet: of the 700 debt, 200 is paid and 500 is pending.
        Assert.Equal(new object[] { 200d, 500d }, Rows(sheets[2], 2, paired).Select(r => r[3]).OrderBy(v => v));
        Assert.Single(Rows(sheets[3], 2, paired));
        // Without a paired period of the same dates the export ends with a message instead of a workbook.
        Assert.Equal("La cartera Cartera proveedores no tiene un periodo de pago con las mismas fechas.",
            ExcelFlujoEfectivoHelper.ExportSaldosExcel(new(), new(), new FIN_WalletManager().Get(2), Period(2, new DateTime(2026, 4, 27))));
    }

    [Fact]
    public void ExportPagosExcel_WritesTheMxnAndUsdPaymentSheetsWithBankDataOfWalletOneAndItsPair()
    {
        var period = Period(1, new DateTime(2026, 4, 13));
        string folio = DebtPaid(1, period, 1000, 0, 400), usd = DebtPaid(1, period, 0, 90, 90), paired = DebtPaid(2, Period(2, period.DateInit), 700, 0, 200);

        using var book = Saved(@"C:\PagosProveedores\pagos_", () => ExcelFlujoEfectivoHelper.ExportPagosExcel(
            new FIN_CtrlScheduledPaymentManager().GetAllBy_v2(period.PeriodPayment_ID, 1), period, new FIN_WalletManager().Get(1)));

        var sheets = book.Workbook.Worksheets;
        Assert.Equal(4, sheets.Count);
        // The third sheet holds the paired wallet's MXN payments.
        Assert.StartsWith("Pagos ProveedoresPago MXN", sheets[2].Name);
        // The folio is in column C. Columns D to H hold the provider, the amount twice, and the
        // MXN bank name and CLABE.
        Assert.Equal(new object[] { "Prov " + folio, 400d, 400d, "BANORTE", "CLABE" + folio }, Assert.Single(Rows(sheets[0], 3, folio))[3..8]);
        // USD payments are kept off the MXN sheet.
        Assert.Empty(Rows(sheets[0], 3, usd));
        // The USD sheet takes the provider's USD bank name and CLABE.
        Assert.Equal(new object[] { 90d, 90d, "CITI", "CLABE" + usd }, Assert.Single(Rows(sheets[1], 3, usd))[4..8]);
        Assert.Equal(new object[] { "BANORTE", "CLABE" + paired }, Assert.Single(Rows(sheets[2], 3, paired))[6..8]);
        // Wallet 2 has no period with these dates, so the export returns a message naming the
        // paired wallet.
        Assert.Equal("La cartera Proveedores Pago no tiene un periodo de pago con las mismas fechas.",
            ExcelFlujoEfectivoHelper.ExportPagosExcel(new(), Period(1, new DateTime(2026, 4, 20)), new FIN_WalletManager().Get(1)));
    }

    // Balance sheets print from the title to the totals and payment sheets to the signature lines, across all their columns.
    [Fact]
    public void ExportSaldosAndPagosExcel_PrintAreasCoverEveryColumnAndRow()
    {
        var period = Period(1, new DateTime(2026, 5, 4));
        DebtPaid(1, period, 1000, 0, 300);
        DebtPaid(2, Period(2, period.DateInit), 700, 0, 200);
        var wallet = new FIN_WalletManager().Get(1);
        var payments = new FIN_CtrlScheduledPaymentManager().GetAllBy_v2(period.PeriodPayment_ID, 1);

        using var saldos = Saved(@"C:\SaldosProveedores\saldos_", () => ExcelFlujoEfectivoHelper.ExportSaldosExcel(new FIN_DebtManager().GetAllBy_v2(1), payments, wallet, period));
        using var pagos = Saved(@"C:\PagosProveedores\pagos_", () => ExcelFlujoEfectivoHelper.ExportPagosExcel(payments, period, wallet));

        var sheets = saldos.Workbook.Worksheets.ToList();
        // The balance sheets' print areas end at column F, except the second at H. Each runs down
        // to the last TOTAL row found in column C.
        Assert.Equal(new[] { "F", "H", "F", "F" }.Select((column, i) => $"A1:{column}{Last(sheets[i], 3, "TOTAL")}"), sheets.Select(PrintArea));
        // Every payment sheet prints through column H, down to the last "Revisó" row found in
        // column H.
        Assert.All(pagos.Workbook.Worksheets, sheet => Assert.Equal($"A1:H{Last(sheet, 8, "Revisó")}", PrintArea(sheet)));
    }

    static int Determination(int walletId)
    {
        // A determination for the wallet: 1000 to pay, 900 after discount.
        int id = DbHelper.Insert("INSERT INTO FIN_CtrlLotesDebt (Wallet_ID, Fecha, Description, TotalPagar, TotalPagarDescuento) VALUES (@walletId, @fecha, 'Granizo', 1000, 900)",
            new { walletId, fecha = new DateTime(2025, 3, 10) });
        // One cost row whose palletizing id equals the determination id, so the bonus row in the
        // PDF test can key on the same id.
        DbHelper.Execute(@"INSERT INTO Costo_General (CtrlLotesDebt_Id, Id_Palletizado, Fecha, Productor, Huerto, Acopio, Pesada1, DiscountTrash, TotalPagarImporteMX, TotalPagar)
            VALUES (@id, @id, @fecha, 'Juan', 'El Alto', 'Uruapan', 1200, 5, 1005, 1000)", new { id, fecha = new DateTime(2025, 3, 1) });
        return id;
    }

    [Fact]
    public void ExportDeterminations_WritesTheWalletsDeterminationsWorkbook()
    {
        int walletId = Wallet("Cartera fruta"), id = Determination(walletId);
        var determinations = new FIN_CtrlLotesDebtManager();
        // The range covers the fixture's dates; the last argument is an empty string.
        determinations.GetAllBy(new DateTime(2025, 3, 1), new DateTime(2025, 3, 31), walletId, "");

        using var book = Saved(@"C:\DeterminacionesFruta\saldos_", () => ExcelFlujoEfectivoHelper.ExportDeterminations(determinations.DataList, new FIN_WalletManager().Get(walletId)));

        var sheet = book.Workbook.Worksheets[0];
        Assert.StartsWith("Agro-Mich - Cartera fruta al ", sheet.Cells["A1"].Text);
        // Column B holds the id as text. Columns B to F hold the id, grower, orchard, collection
        // centre and first weighing.
        Assert.Equal(new object[] { id.ToString(), "Juan", "El Alto", "Uruapan", 1200d }, Assert.Single(Rows(sheet, 2, id.ToString()))[1..6]);
        Assert.Equal(5d, Assert.Single(Rows(sheet, 9, "BASURA"))[9]);
        Assert.Equal(900d, Assert.Single(Rows(sheet, 9, "TOTAL A PAGAR"))[9]);
    }

    [Fact]
    public void ExportarDeterminacion_TurnsTheDeterminationTablesIntoAPdf()
    {
        int id = Determination(Wallet("Fruta"));
        // Adds a -50 adjustment; the determination id is given as both the first and fourth
        // argument.
        ACO_DeterminacionWebManager.AddAjusteDeterminacion(id, "Granizo", -50, id, "");
        // The bonus row is keyed on the palletizing id, which Determination set equal to the
        // determination id.
        DbHelper.Execute("INSERT INTO ACO_BonificacionesLote (Id_Palletizado, Descripcion, Kilos, Precio) VALUES (@id, 'Calidad', 100, 0.5)", new { id });
        string dir = Directory.CreateTempSubdirectory().FullName;

        var message = ExcelFlujoEfectivoHelper.ExportarDeterminacion(new ACO_DeterminacionWebManager().GetTablasDeterminacion(id), dir);

        // On success the export returns this message and leaves only DETERMINACION.pdf in the
        // folder.
        Assert.Equal("Archivo Guardado Exitosamente!", message);
        Assert.Equal(new[] { "DETERMINACION.pdf" }, Directory.GetFiles(dir).Select(Path.GetFileName));
        // The first four characters of the file must be the PDF signature "%PDF".
        Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(dir, "DETERMINACION.pdf"))[..4]);
        Directory.Delete(dir, true);
    }
}
