/*
 * Tests fruit-purchase determinations, which group lots and their costs, adjustments, bonuses and
 * discounts, through ACO_DeterminacionWebManager, CostoGeneralManager and a search view model.
 * Helpers insert wallets, determinations, lots and bonuses directly with DbHelper, and NewNumber
 * supplies lot and folio numbers that do not repeat within a run. Further tests cover the
 * incidence catalog, producer files, procedure orders with their approval and notification, and
 * commercial concepts per lot.
 */
using System.Data;
using BrataVan.ViewModel.Finance;
using Logic.Database;
using Logic.Managers.Acopio;
using Logic.Managers.Gathering;
using Logic.Managers.Produccion;
using Logic.Models.Acopio;
using Xunit;

namespace BrataVan.Tests;

public class GatheringTests
{
    /// <summary>
    /// A random start makes collisions with lot numbers from earlier runs unlikely; Interlocked
    /// keeps increments distinct even if tests overlap.
    /// </summary>
    static int _seed = Random.Shared.Next(1_000_000, 1_000_000_000);
    static int NewNumber() => Interlocked.Increment(ref _seed);
    readonly ACO_DeterminacionWebManager manager = new();

    /// <summary>
    /// Every wallet belongs to company 1 and gets a new id, which separates one test's
    /// determinations from another's.
    /// </summary>
    static int Wallet() => DbHelper.Insert("INSERT INTO FIN_Wallet (Name, Id_Empresa) VALUES ('Fruta', 1)");

    /// <summary>
    /// Every determination carries TotalPagar 1000 and TotalPagarDescuento 900; xmlId stays null
    /// unless an invoice is given.
    /// </summary>
    static int Determination(int walletId, DateTime fecha, string description, int? xmlId = null) => DbHelper.Insert(
        "INSERT INTO FIN_CtrlLotesDebt (Wallet_ID, Xml_Id, Fecha, Description, TotalPagar, TotalPagarDescuento) VALUES (@walletId, @xmlId, @fecha, @description, 1000, 900)",
        new { walletId, xmlId, fecha, description });

    /// <summary>
    /// Returns the lot number (Id_Palletizado), not the row id; the lot weighs 1000 kg, is dated
    /// 2025-03-01, has DiscountTrash 5 and a subtotal of total + 5.
    /// </summary>
    static int Lot(int determinationId, double total)
    {
        int lote = NewNumber();
        DbHelper.Execute(@"INSERT INTO Costo_General (CtrlLotesDebt_Id, Id_Palletizado, Fecha, Productor, Huerto, Acopio, Pesada1, KgGolp, DiscountTrash, TotalPagarImporteMX, TotalPagar)
            VALUES (@determinationId, @lote, @fecha, 'Juan', 'El Alto', 'Uruapan', 1000, 10, 5, @subtotal, @total)",
            new { determinationId, lote, fecha = new DateTime(2025, 3, 1), subtotal = (decimal)total + 5, total = (decimal)total });
        return lote;
    }

    static void Bonus(int lote, string descripcion, decimal kilos, decimal precio) => DbHelper.Execute(
        "INSERT INTO ACO_BonificacionesLote (Id_Palletizado, Descripcion, Kilos, Precio) VALUES (@lote, @descripcion, @kilos, @precio)",
        new { lote, descripcion, kilos, precio });

    [Fact]
    public void DeterminationsViewModel_SearchesWalletByDatesAndText_AndCostLinesLoad()
    {
        int wallet = Wallet();
        // Only this determination is both in March and contains "granizo"; the next one fails the
        // text and the last one the dates.
        int match = Determination(wallet, new DateTime(2025, 3, 10), "Incidencia granizo");
        Determination(wallet, new DateTime(2025, 3, 11), "Sin novedad");
        Determination(wallet, new DateTime(2025, 5, 1), "Granizo tardío");
        int lote = Lot(match, 800);

        // The uppercase search text still matches "granizo", so the text search ignores case.
        var vm = new CtrlLotesDebtViewModel(wallet, 1) { DateFrom = new DateTime(2025, 3, 1), DateTo = new DateTime(2025, 3, 31), SearchText = "GRANIZO" };
        vm.Search();

        var determination = Assert.Single(vm.Determinations);
        Assert.Equal((match, 1000d, 900d), (determination.CtrlLotesDebt_Id, determination.TotalPagar, determination.TotalPagarDescuento));
        var costos = new CostoGeneralManager();
        // The cost lines of a determination are the Costo_General rows linked to it.
        var line = Assert.Single(costos.GetAllBy(match));
        Assert.True(costos.Success);
        Assert.Equal((lote, "Juan", 1000d, 800d), (line.Id_Palletizado, line.Productor, line.Pesada1, line.TotalPagar));
    }

    [Fact]
    public void ExportarExcelaPDF_ReportsFailureWhenNoPdfIsMade()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;

        // Both paths are missing, and the call returns false instead of throwing.
        Assert.False(new RendimientosLote.Class1().ExportarExcelaPDF(Path.Combine(dir, "missing.xlsx"), Path.Combine(dir, "missing.pdf")));
    }

    [Fact]
    public void DeterminationTables_FollowTheWorkbookLayout_AndBeneficiaryListShowsTheInvoice()
    {
        int wallet = Wallet();
        int xml = DbHelper.Insert("INSERT INTO FIN_Xml (Wallet_ID, ProviderName, Folio) VALUES (@wallet, 'Huertas SA', 'F-1')", new { wallet });
        int det = Determination(wallet, new DateTime(2025, 3, 10), "granizo", xml);
        // The lots total 800 and 200 to pay.
        int lote1 = Lot(det, 800), lote2 = Lot(det, 200);
        ACO_DeterminacionWebManager.AddAjusteDeterminacion(det, "Granizo", -50, lote1, "");
        Bonus(lote2, "Calidad", 100, 0.5m);
        DbHelper.Execute("INSERT INTO Costos_DescProductor (Concepto, Descuento, Id_Paletizado) VALUES ('Flete', 30, @lote2)", new { lote2 });

        var tablas = manager.GetTablasDeterminacion(det);

        // Five tables come back, with 18, 6, 2, 3 and 10 columns in that order.
        Assert.Equal(new[] { 18, 6, 2, 3, 10 }, tablas.Select(t => t.Columns.Count));
        Assert.Equal(new[] { 2, 1, 6, 1, 1 }, tablas.Select(t => t.Rows.Count));
        Assert.Equal(1000m, tablas[1].Rows[0]["TOTAL"]);
        // The -50 adjustment shows on the first lot's row and the second lot shows 0.
        Assert.Equal(new object[] { -50m, 0m }, tablas[0].AsEnumerable().Select(r => r["INCIDENCIAS"]));
        // 1000 equals both the lots' 800 + 200 and the determination's TotalPagar; 10 is
        // DiscountTrash 5 + 5, -50 the adjustment, 50 the bonus of 100 kg × 0.5, 30 the freight
        // discount, and 900 matches TotalPagarDescuento.
        Assert.Equal(new[] { 1000m, 10m, -50m, 50m, 30m, 900m }, tablas[2].AsEnumerable().Select(r => r.Field<decimal>("IMPORTE")));
        // The bonus date comes from the lot and is formatted dd/MM/yyyy.
        Assert.Equal((50m, "01/03/2025"), (tablas[4].Rows[0]["IMPORTE"], tablas[4].Rows[0]["FECHA"]));
        // A determination with a bonus but no adjustment or discount still yields one row in each
        // of the last two tables.
        int sinIncidencias = Determination(Wallet(), new DateTime(2025, 3, 10), "");
        Bonus(Lot(sinIncidencias, 100), "Calidad", 10, 1);
        Assert.Equal(new[] { 1, 1 }, manager.GetTablasDeterminacion(sinIncidencias).Skip(3).Select(t => t.Rows.Count));
        // The beneficiary list shows one row for the wallet, with the name of the invoice's
        // provider.
        var row = manager.GetDeterminacionesBeneficiario(wallet).Rows.Cast<DataRow>().Single();
        Assert.Equal((det, xml, "Huertas SA"), (Convert.ToInt32(row["CtrlLotesDebt_Id"]), Convert.ToInt32(row["Xml_Id"]), row["Beneficiario"]));
    }

    [Fact]
    public void Incidences_CatalogLotCheckAndAdjustment()
    {
        int det = Determination(Wallet(), DateTime.Today, "");
        int lote = Lot(det, 100);
        string name = "Incidencia " + NewNumber();

        Assert.True(manager.AgregarAjusteCatalogo(name));
        Assert.Equal(1L, DbHelper.Scalar("SELECT COUNT(*) FROM Costos_CatalogoAjustes WHERE nombre = @name", new { name }));
        // A lot counts as part of a determination only if its cost line links to it; an unused lot
        // number does not.
        Assert.True(ACO_DeterminacionWebManager.LoteBelongsToDetermination(det, lote));
        Assert.False(ACO_DeterminacionWebManager.LoteBelongsToDetermination(det, NewNumber()));
        int id = ACO_DeterminacionWebManager.AddAjusteDeterminacion(det, name, 12.5, lote, "rayado");
        Assert.Equal(12.5m, DbHelper.Scalar("SELECT Importe FROM Costos_AjustesDeterminacion WHERE Id_Descuento = @id AND Lote = @lote", new { id, lote }));
        // An adjustment for determination -1 returns -1 instead of a new id.
        Assert.Equal(-1, ACO_DeterminacionWebManager.AddAjusteDeterminacion(-1, name, 1, lote, ""));
    }

    [Fact]
    public void BonusOfLot_GivesKilosPriceAndAmount()
    {
        int lote = NewNumber();
        Bonus(lote, "Calidad", 1200, 0.85m);
        Bonus(lote, "Tamaño", 10, 1);

        var row = ACO_DeterminacionWebManager.GetDataKgsLote(lote, "Calidad").Rows.Cast<DataRow>().Single();

        Assert.Equal((1200d, 0.85d, 1020d), (Convert.ToDouble(row["Kilos"]), Convert.ToDouble(row["Precio"]), Convert.ToDouble(row["Importe"])));
    }

    [Fact]
    public void ProducerPaymentFiles_OfTheInvoicesDetermination()
    {
        int wallet = Wallet();
        int provider = DbHelper.Insert("INSERT INTO UTIL_Provider (ProviderName) VALUES ('Huertas SA')");
        int xml = DbHelper.Insert("INSERT INTO FIN_Xml (Wallet_ID, Provider_ID) VALUES (@wallet, @provider)", new { wallet, provider });
        int det = Determination(wallet, DateTime.Today, "", xml);
        DbHelper.Execute("INSERT INTO ACO_ArchivosDeterminacion (Id_Determinacion, Provider_ID, Ruta_Archivo, Tipo_Archivo, Nombre_Archivo, Validacion) VALUES (@det, @provider, 'C:/p', 'INE', 'ine.pdf', 'Validado')", new { det, provider });

        // The list is the determination id followed by the provider id, both found through the
        // invoice.
        var ids = ACO_DeterminacionWebManager.GetIdDeterminacionBeneficiario(xml);
        var file = manager.GetArchivosDeterminacion(ids[0], ids[1]).Rows.Cast<DataRow>().Single();
        // The extra file is attached by invoice id and shows up under that invoice's
        // determination.
        Assert.True(manager.InsertFileExtra("acta", xml, 7, ".pdf"));
        var extra = manager.GetArchivosExpediente(det).Rows.Cast<DataRow>().Single();

        Assert.Equal(new List<int> { det, provider }, ids);
        Assert.Equal(("ine.pdf", "C:/p", "Validado"), (file["Nombre_Archivo"], file["Ruta_Archivo"], file["Validacion"]));
        Assert.Equal(("acta", ".pdf"), (extra["Nombre de Archivo"], extra["Tipo"]));
        Assert.Equal("expedientes", ACO_DeterminacionWebManager.GetPathFileBeneficiary());
        // An invoice id of -1 is refused with false.
        Assert.False(manager.InsertFileExtra("acta", -1, 7, ".pdf"));
    }

    [Fact]
    public void ProcedureOrders_ListRunsApproveNotifyTicketsAndDelete()
    {
        int folio = NewNumber(), det = Determination(Wallet(), DateTime.Today, "");
        int lote = Lot(det, 100);
        string nombre = "Productor " + folio;
        // The order is pending and dated 9:00 today, within the today-to-today range used below.
        int id = DbHelper.Insert(@"INSERT INTO ACO_FolioTramite (Folio, Id_Usuario, Nombre, Telefono_Usuario, Fecha, Estatus, Ruta_Archivo, Nombre_Archivo)
            VALUES (@folio, 9, @nombre, '4431234567', @fecha, 'Pendiente', 'C:/tickets', 't.pdf')", new { folio, nombre, fecha = DateTime.Today.AddHours(9) });
        DbHelper.Execute(@"INSERT INTO ACO_Corridas (FolioCorte, Fecha_Corte, Nombre_Productor, Nombre_Huerto, Registro_Huerto, Id_Palletizado, Fecha_Lote_Corrida)
            VALUES (@folio, @fecha, @nombre, 'El Alto', 'R-1', @lote, @fecha)", new { folio, nombre, lote, fecha = DateTime.Today });

        // Searching by the uppercase name still matches, and false lists orders not yet approved.
        var orden = manager.GetOrdenTramite(DateTime.Today, DateTime.Today, nombre.ToUpper(), false).Rows.Cast<DataRow>().Single();
        Assert.Equal((id, folio, 9, "Pendiente", 0), (orden.Field<int>("Id_FolioTramite"), orden.Field<int>("Folio"), orden.Field<int>("Id_Usuario"), orden.Field<string>("Estatus"), (int)orden["IsAprobado"]));
        var corrida = manager.GetCorridasByFolio(folio).Rows.Cast<DataRow>().Single();
        // FolioCorte is stored as text, so it is compared with the folio's string form.
        Assert.Equal((folio.ToString(), lote, "El Alto", DateTime.Today), (corrida.Field<string>("FolioCorte"), corrida.Field<int>("Id_Palletizado"), corrida.Field<string>("Nombre_Huerto"), corrida.Field<DateTime>("Fecha_Corte")));
        Assert.Equal(Path.Combine("C:/tickets", "t.pdf"), manager.GetRutaArchivoFolio(id));
        var ticket = manager.GetTicketsDeterminacion(det).Rows.Cast<DataRow>().Single();
        Assert.Equal(("C:/tickets", "t.pdf"), (ticket["Ruta Archivo"], ticket["Nombre Archivo"]));

        // UpdateLotesTable returns the new folio, written to Folio_Aprobado of the run rows with
        // this folio; ApproveFolio then moves the order to the approved list.
        int newFolio = manager.UpdateLotesTable(folio);
        manager.ApproveFolio(id, newFolio);
        // The folio is used as the phone number so that the row read back below is this test's
        // own.
        new ACO_WebNotificationsManager().Insert(new Notify_SmsPagoProductores { Id_Usuario = 9, Message = "Aprobado", Phone_Dest = folio.ToString(), Status = 0 });

        Assert.Equal(newFolio, DbHelper.Scalar("SELECT Folio_Aprobado FROM ACO_Corridas WHERE FolioCorte = @folio", new { folio }));
        // After approval the order no longer appears among unapproved orders and is found among
        // approved ones by folio number.
        Assert.Equal(0, manager.GetOrdenTramite(DateTime.Today, DateTime.Today, nombre, false).Rows.Count);
        Assert.Equal(1, manager.GetOrdenTramite(DateTime.Today, DateTime.Today, folio.ToString(), true).Rows.Count);
        Assert.Equal(0, DbHelper.Scalar("SELECT Status FROM Notify_SmsPagoProductores WHERE Phone_Dest = @phone", new { phone = folio.ToString() }));
        Assert.True(manager.DeleteOrdenTramite(id));
        // A second delete of the same order returns false.
        Assert.False(manager.DeleteOrdenTramite(id));
    }

    [Fact]
    public void CommercialConcepts_OfTheGivenLots()
    {
        int lote = NewNumber(), other = NewNumber();
        // Two rows for the lot and one for another lot: loading only the first lot must return
        // just its two rows.
        foreach (var l in new[] { lote, lote, other })
        {
            DbHelper.Execute(@"INSERT INTO ACO_ConceptosComerciales (Codigo_Proveedor, Nombre, Fecha, Lote, Concepto, Saldo_Documento, PrecioKilo, KilosTotales)
                VALUES ('P01', 'Fletes del Valle', @fecha, @l, 'Flete', 1500, 0.5, 3000)", new { l, fecha = DateTime.Today });
        }

        var rows = manager.LoadDataComercial(new List<int> { lote }).AsEnumerable().ToList();

        Assert.Equal(2, rows.Count);
        Assert.All(rows, r => Assert.Equal(("P01", "Fletes del Valle", lote, DateTime.Today, 1500m, 0.5m, 3000m),
            (r.Field<string>("Codigo_Proveedor"), r.Field<string>("Nombre"), r.Field<int>("Lote"), r.Field<DateTime>("Fecha"), r.Field<decimal>("Saldo_Documento"), r.Field<decimal>("PrecioKilo"), r.Field<decimal>("KilosTotales"))));
    }
}
