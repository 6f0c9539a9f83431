/*
 * Keeps a wallet's payment periods and marks one of them as IsActual. Insert clears the flag on
 * the wallet's periods before adding the new one as actual. When Delete removes the actual period,
 * it passes the flag to the highest remaining id. Reads share the Columns list and Map, and ToDate
 * turns date columns into DateTime whether the provider returns DateOnly or DateTime.
 */
using System.Data;
using System.Globalization;
using Logic.Database;
using Logic.Models;

namespace Logic.Managers
{
    public class FIN_PeriodPaymentManager : BaseManager<PeriodPayment>
    {
        /// <summary>
        /// Every column carries the alias p, so any query built on this list must call the period
        /// table p.
        /// </summary>
        private const string Columns = "p.PeriodPayment_ID, p.Wallet_ID, p.DateInit, p.DateEnd, p.WeekNumber, p.IsActual";

        public void GetAllBy(int walletId)
        {
            Run(() =>
            {
                DataList = DbHelper.GetTable("SELECT " + Columns + " FROM FIN_PeriodPayment p WHERE p.Wallet_ID = @walletId ORDER BY p.PeriodPayment_ID", new { walletId })
                    .Rows.Cast<DataRow>().Select(Map).ToList();
            });
        }

        /// <summary>El periodo de la cartera con las mismas fechas que el periodo dado (de esta u otra cartera); null si no hay.</summary>
        public PeriodPayment Get(int walletId, int periodPaymentId)
        {
            // The self-join matches o, the given period, to any period p of walletId with the same
            // DateInit and DateEnd. If the given period already belongs to walletId, it finds
            // itself. With several matches the first row returned wins, since the query has no
            // ORDER BY.
            return Run(() => DbHelper.GetTable(
                "SELECT " + Columns + " FROM FIN_PeriodPayment p JOIN FIN_PeriodPayment o ON o.DateInit = p.DateInit AND o.DateEnd = p.DateEnd " +
                "WHERE p.Wallet_ID = @walletId AND o.PeriodPayment_ID = @periodPaymentId", new { walletId, periodPaymentId })
                .Rows.Cast<DataRow>().Select(Map).FirstOrDefault());
        }

        /// <summary>El periodo nuevo queda como actual y los demás de su cartera dejan de serlo.</summary>
        public void Insert(PeriodPayment period)
        {
            Run(() =>
            {
                // ISO weeks start on Monday, so days at the turn of the year can fall in week 1 of
                // the next year or in week 52 or 53 of the previous one.
                period.WeekNumber = ISOWeek.GetWeekOfYear(period.DateInit);
                using var connection = DbHelper.GetConnection();
                using var transaction = connection.BeginTransaction();
                // The clearing runs before the insert and inside the same transaction, so after
                // Commit the new period is the wallet's only actual one. A failure before Commit
                // leaves the flags as they were.
                DbHelper.CreateCommand(connection, "UPDATE FIN_PeriodPayment SET IsActual = @IsActual WHERE Wallet_ID = @Wallet_ID",
                    new { IsActual = false, period.Wallet_ID }, transaction).ExecuteNonQuery();
                InsertedId = DbHelper.Insert(connection,
                    "INSERT INTO FIN_PeriodPayment (Wallet_ID, DateInit, DateEnd, WeekNumber, IsActual, IdUserCreated) VALUES (@Wallet_ID, @DateInit, @DateEnd, @WeekNumber, @IsActual, @IdUserCreated)",
                    new { period.Wallet_ID, period.DateInit, period.DateEnd, period.WeekNumber, IsActual = true, period.IdUserCreated }, transaction);
                transaction.Commit();
            });
        }

        public void Update(PeriodPayment period)
        {
            Run(() =>
            {
                // WeekNumber is written as the caller passes it; only Insert derives it from
                // DateInit. Wallet_ID and IsActual stay unchanged.
                DbHelper.Execute("UPDATE FIN_PeriodPayment SET DateInit = @DateInit, DateEnd = @DateEnd, WeekNumber = @WeekNumber, IdUserModified = @IdUserModified WHERE PeriodPayment_ID = @PeriodPayment_ID",
                    new { period.DateInit, period.DateEnd, period.WeekNumber, period.IdUserModified, period.PeriodPayment_ID });
            });
        }

        /// <summary>Si el periodo borrado era el actual, el de id más alto que queda en su cartera pasa a serlo.</summary>
        public void Delete(int periodPaymentId)
        {
            Run(() =>
            {
                using var connection = DbHelper.GetConnection();
                using var transaction = connection.BeginTransaction();
                // In the subquery, d is the period being deleted. It yields an id only when d is
                // actual and its wallet has another period, so deleting a non-actual period or the
                // last one updates nothing. Example: with periods 3, 5 and 8 and 8 actual,
                // deleting 8 makes 5 actual. This must run before the DELETE because the subquery
                // needs d's row.
                DbHelper.CreateCommand(connection, "UPDATE FIN_PeriodPayment SET IsActual = @IsActual WHERE PeriodPayment_ID = (SELECT MAX(p.PeriodPayment_ID) FROM FIN_PeriodPayment p " +
                    "JOIN FIN_PeriodPayment d ON d.Wallet_ID = p.Wallet_ID WHERE d.PeriodPayment_ID = @periodPaymentId AND d.IsActual = @IsActual AND p.PeriodPayment_ID <> @periodPaymentId)",
                    new { IsActual = true, periodPaymentId }, transaction).ExecuteNonQuery();
                DbHelper.CreateCommand(connection, "DELETE FROM FIN_PeriodPayment WHERE PeriodPayment_ID = @periodPaymentId", new { periodPaymentId }, transaction).ExecuteNonQuery();
                transaction.Commit();
            });
        }

        internal static DateTime ToDate(object value) => value is DateOnly date ? date.ToDateTime(TimeOnly.MinValue) : Convert.ToDateTime(value);

        private static PeriodPayment Map(DataRow row)
        {
            return new PeriodPayment
            {
                PeriodPayment_ID = Convert.ToInt32(row["PeriodPayment_ID"]),
                Wallet_ID = Convert.ToInt32(row["Wallet_ID"]),
                DateInit = ToDate(row["DateInit"]),
                DateEnd = ToDate(row["DateEnd"]),
                WeekNumber = Convert.ToInt32(row["WeekNumber"]),
                IsActual = Convert.ToBoolean(row["IsActual"])
            };
        }
    }
}
