/*
 * Loads one wallet's fruit payment determinations for a date range whose description contains a
 * search text. The results go into DataList and are not returned, so callers read DataList after
 * GetAllBy.
 */
using System.Data;
using Logic.Database;
using Logic.Models;

namespace Logic.Managers
{
    /// <summary>Determinaciones de pago de fruta (FIN_CtrlLotesDebt) de una cartera.</summary>
    public class FIN_CtrlLotesDebtManager : BaseManager<CtrlLotesDebt>
    {
        public void GetAllBy(DateTime dateFrom, DateTime dateTo, int walletId, string search)
        {
            Run(() =>
            {
                // dateTo moves to midnight of the next day and serves as an exclusive bound, so
                // the whole last day counts: a dateTo of 15:30 still includes rows dated 23:59
                // that day. A null search becomes "%%", which with COALESCE matches every row,
                // even those with no description.
                var table = DbHelper.GetTable(
                    @"SELECT CtrlLotesDebt_Id, TotalPagar, TotalPagarDescuento, Description FROM FIN_CtrlLotesDebt
                      WHERE Wallet_ID = @walletId AND Fecha >= @dateFrom AND Fecha < @dateTo
                        AND LOWER(COALESCE(Description, '')) LIKE @search
                      ORDER BY Fecha, CtrlLotesDebt_Id",
                    new { walletId, dateFrom = dateFrom.Date, dateTo = dateTo.Date.AddDays(1), search = "%" + (search ?? "").ToLower() + "%" });
                DataList = table.AsEnumerable().Select(row => new CtrlLotesDebt
                {
                    CtrlLotesDebt_Id = Convert.ToInt32(row["CtrlLotesDebt_Id"]),
                    TotalPagar = Convert.ToDouble(row["TotalPagar"]),
                    TotalPagarDescuento = Convert.ToDouble(row["TotalPagarDescuento"]),
                    Description = row["Description"] as string
                }).ToList();
            });
        }
    }
}
