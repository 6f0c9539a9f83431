/*
 * Lists a provider's bank accounts within one wallet, and inserts, updates and deletes them. When
 * the saved account is principal, Insert and Update first clear IsPrincipal on the provider's
 * other accounts in that wallet. The clearing and the write share one transaction, so they commit
 * together. Delete removes a row without choosing another principal.
 */
using System.Data;
using System.Data.Common;
using Logic.Database;
using Logic.Models.Finance;

namespace Logic.Managers.Finance
{
    /// <summary>Al guardar una cuenta principal, las demás del proveedor en esa cartera dejan de serlo.</summary>
    public class UTIL_ProviderDataBankManager : BaseManager<ProviderDataBank>
    {
        public void GetAllBy(int providerId, int walletId)
        {
            Run(() =>
            {
                // Results go to DataList ordered by id. IsPrincipal is read with
                // Convert.ToBoolean, so a column returned as integer 0 or 1 also maps.
                DataList = DbHelper.GetTable(
                    "SELECT id_providerDataBank, Provider_ID, Wallet_ID, BankNameMXN, ClabeMXN, BankNameUSD, ClabeUSD, Referencia, IsPrincipal " +
                    "FROM UTIL_ProviderDataBank WHERE Provider_ID = @providerId AND Wallet_ID = @walletId ORDER BY id_providerDataBank", new { providerId, walletId })
                    .Rows.Cast<DataRow>().Select(row => new ProviderDataBank
                    {
                        id_providerDataBank = Convert.ToInt32(row["id_providerDataBank"]),
                        Provider_ID = Convert.ToInt32(row["Provider_ID"]),
                        Wallet_ID = Convert.ToInt32(row["Wallet_ID"]),
                        BankNameMXN = row["BankNameMXN"] as string,
                        ClabeMXN = row["ClabeMXN"] as string,
                        BankNameUSD = row["BankNameUSD"] as string,
                        ClabeUSD = row["ClabeUSD"] as string,
                        Referencia = row["Referencia"] as string,
                        IsPrincipal = Convert.ToBoolean(row["IsPrincipal"])
                    }).ToList();
            });
        }

        public void Insert(ProviderDataBank model)
        {
            Run(() =>
            {
                using var connection = DbHelper.GetConnection();
                using var transaction = connection.BeginTransaction();
                // Insert passes 0 as keepId because the new row is written after the clearing and
                // has no id of its own yet.
                ClearPrincipal(connection, transaction, model, 0);
                DbHelper.CreateCommand(connection,
                    "INSERT INTO UTIL_ProviderDataBank (Provider_ID, Wallet_ID, BankNameMXN, ClabeMXN, BankNameUSD, ClabeUSD, Referencia, IsPrincipal, IdUserCreated) " +
                    "VALUES (@Provider_ID, @Wallet_ID, @BankNameMXN, @ClabeMXN, @BankNameUSD, @ClabeUSD, @Referencia, @IsPrincipal, @IdUserCreated)",
                    new { model.Provider_ID, model.Wallet_ID, model.BankNameMXN, model.ClabeMXN, model.BankNameUSD, model.ClabeUSD, model.Referencia, model.IsPrincipal, model.IdUserCreated },
                    transaction).ExecuteNonQuery();
                transaction.Commit();
            });
        }

        public void Update(ProviderDataBank model)
        {
            Run(() =>
            {
                using var connection = DbHelper.GetConnection();
                using var transaction = connection.BeginTransaction();
                // The row's own id is excluded from the clearing; its flag then comes from the
                // model in the UPDATE that follows.
                ClearPrincipal(connection, transaction, model, model.id_providerDataBank);
                // The update rewrites bank names, CLABEs and IsPrincipal, while Referencia,
                // Provider_ID and Wallet_ID keep their stored values.
                DbHelper.CreateCommand(connection,
                    "UPDATE UTIL_ProviderDataBank SET BankNameMXN = @BankNameMXN, ClabeMXN = @ClabeMXN, BankNameUSD = @BankNameUSD, ClabeUSD = @ClabeUSD, " +
                    "IsPrincipal = @IsPrincipal, IdUserModified = @IdUserModified WHERE id_providerDataBank = @id_providerDataBank",
                    new { model.BankNameMXN, model.ClabeMXN, model.BankNameUSD, model.ClabeUSD, model.IsPrincipal, model.IdUserModified, model.id_providerDataBank },
                    transaction).ExecuteNonQuery();
                transaction.Commit();
            });
        }

        public void Delete(int id)
        {
            Run(() =>
            {
                DbHelper.Execute("DELETE FROM UTIL_ProviderDataBank WHERE id_providerDataBank = @id", new { id });
            });
        }

        /// <summary>
        /// Does nothing when the account being saved is not principal, so saving a non-principal
        /// account never changes the others. Only rows with the model's Provider_ID and Wallet_ID
        /// are touched. Example: with accounts 4 (principal) and 7 in a wallet, saving 7 as
        /// principal sets 4 to false and 7 to true.
        /// </summary>
        private static void ClearPrincipal(DbConnection connection, DbTransaction transaction, ProviderDataBank model, int keepId)
        {
            if (model.IsPrincipal)
                DbHelper.CreateCommand(connection,
                    "UPDATE UTIL_ProviderDataBank SET IsPrincipal = @IsPrincipal WHERE Provider_ID = @Provider_ID AND Wallet_ID = @Wallet_ID AND id_providerDataBank <> @keepId",
                    new { IsPrincipal = false, model.Provider_ID, model.Wallet_ID, keepId }, transaction).ExecuteNonQuery();
        }
    }
}
