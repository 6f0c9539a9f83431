/*
 * One payment period of a wallet: start and end dates, week number, an IsActual flag, and the
 * creating and modifying users.
 */
namespace Logic.Models
{
    public class PeriodPayment
    {
        public int PeriodPayment_ID { get; set; }
        public DateTime DateInit { get; set; }
        public DateTime DateEnd { get; set; }
        public int WeekNumber { get; set; }
        public bool IsActual { get; set; }
        public int Wallet_ID { get; set; }
        public int IdUserCreated { get; set; }
        public int IdUserModified { get; set; }
    }
}
