/*
 * Tests the company, week and customer managers against seeded and test-inserted rows. The company
 * test builds one company with a wallet, two invoices and a payment period around today, then
 * checks the weekly scheduled payments and the pending debt summed per company. The customer test
 * checks which documents count as still pending for a report.
 */
using Logic.Database;
using Logic.Managers;
using Logic.Managers.CONTPAQ;
using Logic.Managers.Util;
using Xunit;

namespace BrataVan.Tests;

public class CompanyTests
{
    [Fact]
    public void CompanyManager_GivesSeededCompanies_WeeklyPayments_AndPendingDebt()
    {
        var manager = new FIN_CompanyManager();
        // Companies 1, 2, 3, 4 and 7 must all be among those returned; other companies may be
        // returned as well.
        Assert.Superset(new HashSet<int> { 1, 2, 3, 4, 7 }, manager.GetAllBy().Select(c => c.Id_Empresa).ToHashSet());

        // An explicit random id of at least 1000 keeps the test company away from the seeded ids.
        var companyId = Random.Shared.Next(1000, int.MaxValue);
        DbHelper.Execute("INSERT INTO FIN_Company (Id_Empresa, Name) VALUES (@companyId, 'Prueba')", new { companyId });
        var walletId = DbHelper.Insert("INSERT INTO FIN_Wallet (Name, Id_Empresa) VALUES ('Cartera nacional', @companyId)", new { companyId });
        // Pending sums over both invoices of the wallet: MXN 300 + 50 = 350, USD 20 plus nothing
        // from the second row = 20.
        var xmlId = DbHelper.Insert("INSERT INTO FIN_Xml (Wallet_ID, TotalMXN, PendingMXN, PendingUSD) VALUES (@walletId, 500, 300, 20)", new { walletId });
        DbHelper.Insert("INSERT INTO FIN_Xml (Wallet_ID, PendingMXN) VALUES (@walletId, 50)", new { walletId });
        var periodManager = new FIN_PeriodPaymentManager();
        // The period runs from three days ago to four days ahead, so it contains today.
        periodManager.Insert(new Logic.Models.PeriodPayment { Wallet_ID = walletId, DateInit = DateTime.Today.AddDays(-3), DateEnd = DateTime.Today.AddDays(4) });
        // The two scheduled payments, 120 + 80, give the 200 expected as the week's TotalMXN.
        DbHelper.Execute("INSERT INTO FIN_CtrlScheduledPayment (PeriodPayment_ID, Xml_Id, TotalMXN) VALUES (@p, @xmlId, 120), (@p, @xmlId, 80)",
            new { p = periodManager.InsertedId, xmlId });

        var payment = Assert.Single(manager.GetPayments(), c => c.Id_Empresa == companyId);
        // WeekNumber is the ISO week of the period's start date, which can differ from today's
        // week.
        Assert.Equal((200d, System.Globalization.ISOWeek.GetWeekOfYear(DateTime.Today.AddDays(-3))), (payment.TotalMXN, payment.WeekNumber));
        var debt = Assert.Single(manager.GetActualDebt(), c => c.Id_Empresa == companyId);
        Assert.Equal((350d, 20d), (debt.TotalMXN, debt.TotalUSD));
        Assert.True(manager.Success, manager.Message);
    }

    [Fact]
    public void WeekManager_FlagsTheWeekOfToday()
    {
        // The ISO year, not the calendar year, is used so that dates near New Year pick the year
        // that owns today's week.
        var year = System.Globalization.ISOWeek.GetYear(DateTime.Today);
        var manager = new UTIL_WeekManager();
        manager.GetAllByYear(year);
        Assert.True(manager.Success, manager.Message);
        Assert.Equal(System.Globalization.ISOWeek.GetWeeksInYear(year), manager.DataList.Count);
        // Exactly one week is flagged as current, and it is today's ISO week.
        Assert.Equal(System.Globalization.ISOWeek.GetWeekOfYear(DateTime.Today), Assert.Single(manager.DataList, w => w.IsActual).Week_Id);
    }

    [Fact]
    public void CustomerManager_GivesDocumentsStillPendingInTheSet()
    {
        var open = "Flete " + Guid.NewGuid();
        var paid = "Maniobra " + Guid.NewGuid();
        var foreign = "Exportación " + Guid.NewGuid();
        // Report 11 has two open rows, one paid row with Pending 0 and one international row; the
        // paid type's pending row belongs to report 12.
        DbHelper.Execute("INSERT INTO CONTPAQ_CustomerDocument (Report_ID, ServiceType, Pending, International) VALUES (11, @open, 10, @no), (11, @open, 5, @no), (11, @paid, 0, @no), (12, @paid, 7, @no), (11, @foreign, 4, @yes)",
            new { open, paid, foreign, no = false, yes = true });

        var manager = new Contpaq_CustomerManager();
        var types = manager.GetCustomerIncomeDebt(11, false, 17.5).Select(c => c.SERVICETYPE).ToList();
        // Both open rows come back, the zero-pending row and the other report's row do not, and
        // international rows appear only when the flag is true.
        Assert.Equal(2, types.Count(t => t == open));
        Assert.DoesNotContain(paid, types);
        Assert.DoesNotContain(foreign, types);
        Assert.Contains(foreign, manager.GetCustomerIncomeDebt(11, true, 17.5).Select(c => c.SERVICETYPE));
    }
}
