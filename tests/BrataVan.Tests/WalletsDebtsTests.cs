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

    internal static int NewPeriod(int walletId, bool isActual = true) =>
        DbHelper.Insert("INSERT INTO FIN_PeriodPayment (Wallet_ID, DateInit, DateEnd, WeekNumber, IsActual) VALUES (@walletId, @d, @d, 1, @isActual)",
            new { walletId, d = DateTime.Today, isActual });

    internal static int NewDebt(int walletId, string folio, double mxn, double usd = 0)
    {
        var manager = new FIN_DebtManager();
        manager.InsertSingle(new Xml { Folio = folio, ProviderName = "Prov " + folio, ProviderRFC = "RFC" + folio, Moneda = mxn > 0 ? "MXN" : "USD",
            TotalMXN = mxn, TotalUSD = usd, DateFactura = DateTime.Today, PaymentConcept = "Compra" }, walletId, "Concepto " + folio);
        Assert.True(manager.Success, manager.Message);
        return manager.InsertedId;
    }

    [Fact]
    public void WalletManager_GetsSeededPair_CompanyWallets_AndNullForMissing()
    {
        var manager = new FIN_WalletManager();
        Assert.Equal("Agro-Mich", manager.Get(1).Empresa);
        Assert.NotNull(manager.Get(2));
        Assert.Null(manager.Get(-1));
        Assert.True(manager.Success);

        var walletId = NewWallet("Cartera fruta");
        Assert.Contains(manager.GetAllBy(3), w => w.Wallet_ID == walletId && w.Name == "Cartera fruta");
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
        Assert.Equal(new[] { 1000.0, 0 }, debts.Select(d => d.PendingMXN));
        Assert.Equal("RFCA1", debts[0].RFC);

        debts[0].TotalMXN = 400;
        var paymentManager = new FIN_CtrlScheduledPaymentManager();
        paymentManager.InsertSpecialDebt(debts, 7, periodId, "Pago especial");
        Assert.True(paymentManager.Success, paymentManager.Message);

        debts = debtManager.GetAllBy_v2(walletId);
        Assert.Equal(600, Assert.Single(debts).PendingMXN);
        var payments = paymentManager.GetAllBy_v2(periodId, walletId);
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
        debts[1].TotalMXN = 60;

        var manager = new FIN_CtrlScheduledPaymentManager();
        manager.InsertSpecialDebt(debts, 7, periodId, "Excede");

        Assert.False(manager.Success);
        Assert.Contains("B2", manager.Message);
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
        DbHelper.Execute("INSERT INTO UTIL_Provider (Wallet_ID, ProviderName, RFC, Clabe) VALUES (@otherWallet, 'Prov C1', 'RFCC1', '0123')", new { otherWallet });
        var manager = new FIN_CtrlScheduledPaymentManager();
        manager.InsertSpecialDebt(new FIN_DebtManager().GetAllBy_v2(walletId), 7, periodId, "Pago");

        Assert.Null(manager.GetAllBy_v2(periodId, walletId)[0].Clabe);
        Assert.Equal("0123", manager.GetAllBy_v2(periodId, otherWallet)[0].Clabe);
    }

    [Fact]
    public void PurchaseList_Requisitions_AndApportionmentOfAnInvoice()
    {
        var xmlId = NewDebt(NewWallet(), "D1", 500);
        var lineId = DbHelper.Insert("INSERT INTO SHOP_ListaCompra (Xml_Id, Material, Cantidad) VALUES (@xmlId, 'Cajas', 20)", new { xmlId }, DbHelper.Compras);
        var requiId = DbHelper.Insert("INSERT INTO SHOP_Requisicion DEFAULT VALUES", null, DbHelper.Compras);
        DbHelper.Execute("INSERT INTO SHOP_RequisicionDetalle (id_requi, id_ListaCompra, Material, Cantidad) VALUES (@requiId, @lineId, 'Cajas', 20), (@requiId, NULL, 'Cinta', 5)",
            new { requiId, lineId }, DbHelper.Compras);

        var apportionment = new FIN_CtrlXmlApportionmentManager();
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
        Assert.Equal(new[] { lineId, 0 }, manager.GetRequisitionPartidas(requiId).Select(p => p.id_ListaCompra));
        Assert.True(manager.Success);
    }
}
