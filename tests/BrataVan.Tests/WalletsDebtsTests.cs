/*
 * Tests wallet, debt, scheduled-payment, purchase-list, apportionment and view-model behaviour
 * against the database. Helpers create wallets, companies with random ids, one-day periods and
 * debts. NewDebt inserts through FIN_DebtManager.InsertSingle and reads the invoice id back by
 * folio and wallet. A special payment takes each debt's TotalMXN or TotalUSD as the amount to pay
 * and lowers its pending; one amount above its pending rejects the whole batch. The view-model
 * tests publish messages through the event aggregator and check that the models reload.
 */
using BrataVan.Helpers;
using BrataVan.Middleware;
using BrataVan.ViewModel.Finance;
using Logic.Database;
using Logic.Managers;
using Logic.Managers.Finance;
using Logic.Managers.Shopping;
using Logic.Models;
using Logic.Models.Finance;
using Xunit;

namespace BrataVan.Tests;

public class WalletsDebtsTests
{
    internal static int NewWallet(string name = "Cartera proveedores", int idCompany = 3) =>
        DbHelper.Insert("INSERT INTO FIN_Wallet (Name, Id_Empresa) VALUES (@name, @idCompany)", new { name, idCompany });

    internal static int NewCompany()
    {
        // The id is drawn at random from 1000 up so repeated runs rarely reuse an existing company
        // id; a clash would fail the insert.
        var id = Random.Shared.Next(1000, int.MaxValue);
        DbHelper.Execute("INSERT INTO FIN_Company (Id_Empresa, Name) VALUES (@id, @name)", new { id, name = "Empresa " + id });
        return id;
    }

    /// <summary>
    /// Both dates are today and WeekNumber is fixed at 1; isActual decides whether this is the
    /// wallet's current period.
    /// </summary>
    internal static int NewPeriod(int walletId, bool isActual = true) =>
        DbHelper.Insert("INSERT INTO FIN_PeriodPayment (Wallet_ID, DateInit, DateEnd, WeekNumber, IsActual) VALUES (@walletId, @d, @d, 1, @isActual)",
            new { walletId, d = DateTime.Today, isActual });

    internal static int NewDebt(int walletId, string folio, double mxn, double usd = 0)
    {
        var manager = new FIN_DebtManager();
        // Currency is MXN when mxn is positive and USD otherwise; NewDebt(w, "A2", 0, 300) makes a
        // USD debt of 300.
        manager.InsertSingle(new Xml { Folio = folio, ProviderName = "Prov " + folio, ProviderRFC = "RFC" + folio, Moneda = mxn > 0 ? "MXN" : "USD",
            TotalMXN = mxn, TotalUSD = usd, DateFactura = DateTime.Today, PaymentConcept = "Compra" }, walletId, "Concepto " + folio);
        Assert.True(manager.Success, manager.Message);
        // The id is looked up by folio within the wallet, so folios must be unique per wallet.
        return Convert.ToInt32(DbHelper.Scalar("SELECT Xml_Id FROM FIN_Xml WHERE Folio = @folio AND Wallet_ID = @walletId", new { folio, walletId }));
    }

    [Fact]
    public void WalletManager_GivesNullWithSuccessForAMissingWallet()
    {
        var manager = new FIN_WalletManager();
        // A missing wallet yields null while Success stays true.
        Assert.Null(manager.Get(-1));
        Assert.True(manager.Success);
    }

    [Fact]
    public void InsertSingle_IsOpenDebt_AndSpecialPaymentLowersPending()
    {
        var walletId = NewWallet();
        var periodId = NewPeriod(walletId);
        NewDebt(walletId, "A1", 1000);
        NewDebt(walletId, "A2", 0, 300);

        var debtManager = new FIN_DebtManager();
        var debts = debtManager.GetAllBy_v2(walletId);
        // Pending MXN starts at the full total: 1000 for the MXN debt and 0 for the USD debt. RFC
        // comes from ProviderRFC, "RFC" plus the folio.
        Assert.Equal(new[] { 1000.0, 0 }, debts.Select(d => d.PendingMXN));
        Assert.Equal("RFCA1", debts[0].RFC);

        // TotalMXN now carries the amount to pay: 400 of the 1000 pending. The USD debt keeps
        // TotalUSD 300, its whole pending.
        debts[0].TotalMXN = 400;
        var paymentManager = new FIN_CtrlScheduledPaymentManager();
        paymentManager.InsertSpecialDebt(debts, 7, periodId, "Pago especial");
        Assert.True(paymentManager.Success, paymentManager.Message);

        debts = debtManager.GetAllBy_v2(walletId);
        // 1000 minus 400 leaves 600. The USD debt, paid in full, no longer appears, so a single
        // debt is listed.
        Assert.Equal(600, Assert.Single(debts).PendingMXN);
        var payments = paymentManager.GetAllBy_v2(periodId, walletId);
        // Each payment row keeps the amount given: 400 for the MXN debt, and 0 MXN for the USD
        // one.
        Assert.Equal(new[] { 400.0, 0 }, payments.Select(p => p.TotalMXN));
        Assert.All(payments, p => Assert.Equal("Pago especial", p.ConceptCustom));
    }

    [Fact]
    public void SpecialPayment_AboveThePending_StoresNothing()
    {
        var walletId = NewWallet();
        var periodId = NewPeriod(walletId);
        NewDebt(walletId, "B1", 100);
        NewDebt(walletId, "B2", 50);
        var debts = new FIN_DebtManager().GetAllBy_v2(walletId);
        // 60 exceeds B2's pending of 50. The whole call must fail, even though B1's 100 would fit.
        debts[1].TotalMXN = 60;

        var manager = new FIN_CtrlScheduledPaymentManager();
        manager.InsertSpecialDebt(debts, 7, periodId, "Excede");

        Assert.False(manager.Success);
        Assert.Contains("B2", manager.Message);
        // No payment rows are stored for either debt, and both pendings stay at 100 and 50.
        Assert.Empty(manager.GetAllBy_v2(periodId, walletId));
        Assert.Equal(new[] { 100.0, 50 }, new FIN_DebtManager().GetAllBy_v2(walletId).Select(d => d.PendingMXN));
    }

    [Fact]
    public void ScheduledPayments_TakeBankDataOfTheProviderInTheGivenWallet()
    {
        var walletId = NewWallet();
        var otherWallet = NewWallet();
        var periodId = NewPeriod(walletId);
        NewDebt(walletId, "C1", 10);
        // A provider with the debt's name and RFC is registered only in the other wallet.
        DbHelper.Execute("INSERT INTO UTIL_Provider (Wallet_ID, ProviderName, RFC, Clabe) VALUES (@otherWallet, 'Prov C1', 'RFCC1', '0123')", new { otherWallet });
        var manager = new FIN_CtrlScheduledPaymentManager();
        manager.InsertSpecialDebt(new FIN_DebtManager().GetAllBy_v2(walletId), 7, periodId, "Pago");

        // Bank data comes from the provider in the wallet passed to GetAllBy_v2. The debt's own
        // wallet gives no CLABE, and the other wallet gives "0123".
        Assert.Null(manager.GetAllBy_v2(periodId, walletId)[0].Clabe);
        Assert.Equal("0123", manager.GetAllBy_v2(periodId, otherWallet)[0].Clabe);
    }

    [Fact]
    public void PurchaseList_Requisitions_AndApportionmentOfAnInvoice()
    {
        var xmlId = NewDebt(NewWallet(), "D1", 500);
        // Purchase-list and requisition rows go through the Compras connection, not the default
        // one.
        var lineId = DbHelper.Insert("INSERT INTO SHOP_ListaCompra (Xml_Id, Material, Cantidad) VALUES (@xmlId, 'Cajas', 20)", new { xmlId }, DbHelper.Compras);
        var requiId = DbHelper.Insert("INSERT INTO SHOP_Requisicion DEFAULT VALUES", null, DbHelper.Compras);
        // The second detail line has no purchase-list link; it reads back as 0.
        DbHelper.Execute("INSERT INTO SHOP_RequisicionDetalle (id_requi, id_ListaCompra, Material, Cantidad) VALUES (@requiId, @lineId, 'Cajas', 20), (@requiId, NULL, 'Cinta', 5)",
            new { requiId, lineId }, DbHelper.Compras);

        var apportionment = new FIN_CtrlXmlApportionmentManager();
        // Both updates target the same invoice and line. The stored amount is replaced each time,
        // so only the last, 250.5, is read back.
        foreach (var amount in new[] { 100.0, 250.5 })
        {
            apportionment.Update(new CtrlXmlApportionment { Xml_Id = xmlId, id_ListaCompra = lineId, Amount = amount, Moneda = "MXN", IdUserCreated = 7 });
            Assert.True(apportionment.Success, apportionment.Message);
        }

        var manager = new SHOP_ListaCompraManager();
        manager.GetAllBy(xmlId);
        var line = Assert.Single(manager.DataList);
        Assert.Equal(("Cajas", 250.5), (line.Material, line.Amount));
        Assert.Equal(requiId, Assert.Single(manager.GetRequisition(xmlId)).id_requi);
        // Lines come back in insertion order, with the unlinked line reading as 0.
        Assert.Equal(new[] { lineId, 0 }, manager.GetRequisitionPartidas(requiId).Select(p => p.id_ListaCompra));
        Assert.True(manager.Success);
    }

    [Fact]
    public void WalletViewModel_ListsCompanyWallets_GroupIds_AndChartFigures()
    {
        // A fresh company, so the view model sees only the two wallets created here.
        var idCompany = NewCompany();
        var providersId = NewWallet("Cartera proveedores", idCompany);
        NewWallet("Cartera nacional", idCompany);
        var periodId = NewPeriod(providersId);
        NewDebt(providersId, "E1", 100);
        var paymentManager = new FIN_CtrlScheduledPaymentManager();
        var debts = new FIN_DebtManager().GetAllBy_v2(providersId);
        debts[0].TotalMXN = 40;
        paymentManager.InsertSpecialDebt(debts, 7, periodId, "Pago");

        var vm = new WalletViewModel(idCompany, 7);

        Assert.Equal($"Carteras Empresa {idCompany}", vm.Title);
        Assert.Equal(new[] { "Cartera proveedores", "Cartera nacional" }, vm.Wallets.Select(w => w.Name));
        // Only the providers wallet id is resolved from this data; the project and fruit wallet
        // ids stay 0.
        Assert.Equal((providersId, 0, 0), (vm.ProvidersWalletId, vm.ProjectsWalletId, vm.FruitWalletId));
        // With a 100 debt and 40 scheduled, the providers chart reads 60, 0, 40, 0 and the history
        // chart reads 40, 60, 0, 0. Each series holds a single value.
        Assert.Equal(new[] { 60.0, 0, 40, 0 }, vm.ProvidersChart.Select(s => ((IEnumerable<double>)s.Values).Single()));
        Assert.Empty(vm.FruitChart);
        Assert.Equal(new[] { 40.0, 60, 0, 0 }, vm.HistoryDebtChart.Select(s => ((IEnumerable<double>)s.Values).Single()));
        Assert.Equal("E1", Assert.Single(vm.ScheduledPayments).Folio);
    }

    [Fact]
    public void DebtAndScheduledPaymentViewModels_ReloadOnTheirMessages()
    {
        var walletId = NewWallet();
        var periodId = NewPeriod(walletId);
        NewDebt(walletId, "F1", 500);
        using var debtsVm = new DebtViewModel(walletId);
        using var paymentsVm = new CtrlScheduledPaymentViewModel(walletId);
        // On construction the payments view model loads the wallet's current period.
        Assert.Equal(periodId, paymentsVm.Period.PeriodPayment_ID);
        Assert.Empty(paymentsVm.Payments);

        var debts = debtsVm.Debts.ToList();
        debts[0].TotalMXN = 200;
        new FIN_CtrlScheduledPaymentManager().InsertSpecialDebt(debts, 7, periodId, "Parcial");
        var aggregator = new EventAggregatorHelper();
        // The payments model reloads on an EventComms addressed to it with "ReloadCtrl", and the
        // debts model on the plain string "ReloadSave". A newly created aggregator is expected to
        // reach both models.
        aggregator.Publish(new EventComms { Reload = true, To = "CtrlScheduledPaymentViewModel", Message = "ReloadCtrl" });
        aggregator.Publish("ReloadSave");

        // 500 minus the 200 paid leaves 300 pending.
        Assert.Equal(300, Assert.Single(debtsVm.Debts).PendingMXN);
        Assert.Equal(200, Assert.Single(paymentsVm.Payments).TotalMXN);

        var newPeriod = NewPeriod(walletId);
        // Clears the flag on the old period, so the new one is the wallet's only current period
        // before PeriodLoad is published.
        DbHelper.Execute("UPDATE FIN_PeriodPayment SET IsActual = @no WHERE PeriodPayment_ID = @periodId", new { no = false, periodId });
        aggregator.Publish(new EventComms { Reload = true, To = "DebtViewModel", Message = "PeriodLoad" });
        // PeriodLoad addressed to the debt view model moves both models to the new current period,
        // which has no payments yet.
        Assert.Equal((newPeriod, newPeriod), (debtsVm.Period.PeriodPayment_ID, paymentsVm.Period.PeriodPayment_ID));
        Assert.Empty(paymentsVm.Payments);
    }

    [Fact]
    public void CustomerDebtViewModel_SearchesSortsAndPagesTheCompanyReceivables()
    {
        var tag = Guid.NewGuid().ToString("N");
        // A unique tag keeps these rows apart from other documents. Two rows belong to report 15
        // and one to report 16.
        DbHelper.Execute("INSERT INTO CONTPAQ_CustomerDocument (Report_ID, ServiceType, Pending) VALUES (15, @a, 10), (15, @b, 5), (16, @c, 5)",
            new { a = tag + "-a", b = tag + "-b", c = tag + "-c" });
        // Only two of the three tagged rows are expected for this wallet of company 3, so the
        // report 16 row is left out.
        var vm = new CustomerDebtViewModel(NewWallet("Cartera nacional", 3), 7);

        vm.SearchText = tag;
        vm.PageSize = 1;
        // Sorting by service type, descending, with one row per page puts "-b" on page one and
        // "-a" on page two.
        vm.SortProducts("SERVICETYPE", System.ComponentModel.ListSortDirection.Descending);

        Assert.Equal(2, vm.TotalPages);
        Assert.Equal(tag + "-b", Assert.Single(vm.Customers).SERVICETYPE);
        vm.GoToNextPageCommand.Execute(null);
        Assert.Equal(tag + "-a", Assert.Single(vm.Customers).SERVICETYPE);
    }

    [Fact]
    public void XmlViewModel_ListsUploadedInvoicesOnly()
    {
        var uuid = Guid.NewGuid().ToString();
        var xmlManager = new FIN_XmlManager();
        // Inserted through the invoice manager with no wallet, unlike G2, which is created as a
        // debt.
        xmlManager.Insert(new Xml { UUID = uuid, Folio = "G1", Moneda = "MXN", TotalMXN = 10 });
        Assert.True(xmlManager.Success, xmlManager.Message);
        NewDebt(NewWallet(), "G2", 10);

        var vm = new XmlViewModel();

        Assert.Equal("G1", Assert.Single(vm.Facturas, x => x.UUID == uuid).Folio);
        // Invoices created as debts are left out of the list.
        Assert.DoesNotContain(vm.Facturas, x => x.Folio == "G2");
    }
}
