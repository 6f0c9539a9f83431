/*
 * Exercises the period manager against the database. Inserting a current period must leave it the
 * wallet's only current one. Updates and deletes must persist, and deleting the current period
 * hands the current flag to the period that remains. The second test checks that Get, given a
 * wallet and a period of another wallet, finds the period with the same dates. After each call the
 * manager reports through Success, Message, InsertedId and DataList.
 */
using Logic.Database;
using Logic.Managers;
using Logic.Models;
using Xunit;

namespace BrataVan.Tests;

public class PeriodPaymentTests
{
    /// <summary>
    /// Each test makes its own wallet, so GetAllBy returns only the periods inserted there.
    /// </summary>
    private static int NewWallet() => DbHelper.Insert("INSERT INTO FIN_Wallet (Name, Id_Empresa) VALUES ('Cartera nacional', 1)");

    [Fact]
    public void Insert_MakesNewPeriodTheOnlyCurrent_AndUpdateDeleteWork_DeleteHandsCurrentOn()
    {
        var walletId = NewWallet();
        var manager = new FIN_PeriodPaymentManager();
        manager.Insert(new PeriodPayment { Wallet_ID = walletId, DateInit = new DateTime(2026, 3, 2), DateEnd = new DateTime(2026, 3, 9), IsActual = true, IdUserCreated = 1001 });
        var firstId = manager.InsertedId;
        var second = new PeriodPayment { Wallet_ID = walletId, DateInit = new DateTime(2026, 3, 9), DateEnd = new DateTime(2026, 3, 16), IsActual = true, IdUserCreated = 1001 };
        manager.Insert(second);
        Assert.True(manager.Success, manager.Message);
        // Insert fills WeekNumber on the object passed in; 11 is the week of the second period's
        // start.
        Assert.Equal(11, second.WeekNumber);

        manager.GetAllBy(walletId);
        // Listing comes back in insertion order: first period, then second.
        Assert.Equal([firstId, manager.InsertedId], manager.DataList.Select(p => p.PeriodPayment_ID));
        Assert.Equal(manager.InsertedId, Assert.Single(manager.DataList, p => p.IsActual).PeriodPayment_ID);

        var first = manager.DataList[0];
        first.DateEnd = new DateTime(2026, 3, 8);
        first.IdUserModified = 5;
        manager.Update(first);
        // The assignment inside the argument also stores the id on second, so the call deletes the
        // period that is current at that point.
        manager.Delete(second.PeriodPayment_ID = manager.DataList[1].PeriodPayment_ID);
        manager.GetAllBy(walletId);
        Assert.Equal(new DateTime(2026, 3, 8), Assert.Single(manager.DataList).DateEnd);
        // With the current period deleted, the surviving period is expected to be current again.
        Assert.True(manager.DataList[0].IsActual);
    }

    [Fact]
    public void Get_FindsThePairedWalletPeriodWithTheSameDates()
    {
        var saldos = NewWallet();
        var pago = NewWallet();
        var manager = new FIN_PeriodPaymentManager();
        manager.Insert(new PeriodPayment { Wallet_ID = saldos, DateInit = new DateTime(2026, 5, 4), DateEnd = new DateTime(2026, 5, 11) });
        var saldosPeriod = manager.InsertedId;
        // Stays null until the paired wallet has a period with the same dates as the given one.
        Assert.Null(manager.Get(pago, saldosPeriod));

        manager.Insert(new PeriodPayment { Wallet_ID = pago, DateInit = new DateTime(2026, 5, 4), DateEnd = new DateTime(2026, 5, 11) });
        Assert.Equal(manager.InsertedId, manager.Get(pago, saldosPeriod).PeriodPayment_ID);
    }
}
