/*
 * Lists a year's weeks from UTIL_Week in WeekNumber order and puts WeekNumber into Week_Id. A week
 * is marked actual when today lies within its DateInit to DateEnd range.
 */
using System.Data;
using Logic.Database;
using Logic.Models.Util;

namespace Logic.Managers.Util
{
    public class UTIL_WeekManager : BaseManager<UTIL_Week>
    {
        /// <summary>Las semanas del año; la que contiene el día de hoy es la actual.</summary>
        public void GetAllByYear(int year)
        {
            Run(() =>
            {
                // Today is read once so every row is compared with the same day. Both bounds are
                // inclusive, so a week ending today still counts.
                var today = DateTime.Today;
                DataList = DbHelper.GetTable("SELECT WeekNumber, DateInit, DateEnd FROM UTIL_Week WHERE Year = @year ORDER BY WeekNumber", new { year })
                    .Rows.Cast<DataRow>().Select(row => new UTIL_Week
                    {
                        Week_Id = Convert.ToInt32(row["WeekNumber"]),
                        IsActual = FIN_PeriodPaymentManager.ToDate(row["DateInit"]) <= today && today <= FIN_PeriodPaymentManager.ToDate(row["DateEnd"])
                    }).ToList();
            });
        }
    }
}
