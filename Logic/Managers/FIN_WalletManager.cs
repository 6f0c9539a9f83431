/*
 * Looks up wallets by id or by company, each joined to its company's name. Both queries share the
 * Select text and the Map row mapping.
 */
using System.Data;
using Logic.Database;
using Logic.Models.Finance;

namespace Logic.Managers
{
    /// <summary>
    /// Carteras de las empresas. Get da null con Success cuando la cartera no existe.
    /// </summary>
    public class FIN_WalletManager : BaseManager<Wallet>
    {
        /// <summary>
        /// The trailing space lets a WHERE clause be appended directly. Because of the inner JOIN,
        /// both queries drop any wallet whose Id_Empresa has no FIN_Company row.
        /// </summary>
        private const string Select =
            "SELECT w.Wallet_ID, w.Name, w.Id_Empresa, c.Name AS Empresa, w.MainPhoto FROM FIN_Wallet w " +
            "JOIN FIN_Company c ON c.Id_Empresa = w.Id_Empresa ";

        public Wallet Get(int walletId)
        {
            return Run(() => DbHelper.GetTable(Select + "WHERE w.Wallet_ID = @walletId", new { walletId })
                .Rows.Cast<DataRow>().Select(Map).FirstOrDefault());
        }

        public List<Wallet> GetAllBy(int idCompany)
        {
            return Run(() => DbHelper.GetTable(Select + "WHERE w.Id_Empresa = @idCompany ORDER BY w.Wallet_ID", new { idCompany })
                .Rows.Cast<DataRow>().Select(Map).ToList()) ?? new List<Wallet>();
        }

        /// <summary>
        /// Empresa holds the company name, taken through the alias in Select.
        /// </summary>
        private static Wallet Map(DataRow row) => new Wallet
        {
            Wallet_ID = Convert.ToInt32(row["Wallet_ID"]),
            Name = row["Name"] as string,
            Id_Empresa = Convert.ToInt32(row["Id_Empresa"]),
            Empresa = row["Empresa"] as string,
            MainPhoto = row["MainPhoto"] as string
        };
    }
}
