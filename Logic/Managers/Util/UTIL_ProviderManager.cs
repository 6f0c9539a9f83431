/*
 * Reads, creates, edits and disables providers in UTIL_Provider. GetAllBy fills DataList with
 * enabled providers, optionally filtered by wallet, and maps each row through Map using the names
 * in Columns. Insert and Update leave the affected id in InsertedId. Disable hides a provider from
 * GetAllBy by clearing IsEnabled; the row is not deleted.
 */
using System.Data;
using Logic.Database;
using Logic.Models.Util;

namespace Logic.Managers.Util
{
    public class UTIL_ProviderManager : BaseManager<UTIL_Provider>
    {
        /// <summary>
        /// Map reads every one of these names. A column added to Map must also be added here, or
        /// the DataRow lookup throws ArgumentException.
        /// </summary>
        private const string Columns = "Provider_ID, ProviderName, RFC, ConceptCustom, IsForeign, IsAduanal, IsServicios, DiscountMXN, DiscountUSD, BankName, Clabe, BankNameUSD, ClabeUSD, Address, Description";

        public void GetAllBy(int? walletId)
        {
            Run(() =>
            {
                var sql = "SELECT " + Columns + " FROM UTIL_Provider WHERE IsEnabled = @IsEnabled";
                // A null walletId compares as false, so null, 0 or a negative id all skip the
                // wallet filter and return every enabled provider. A walletId of 3 adds the
                // filter. The parameter is sent either way.
                if (walletId > 0)
                    sql += " AND Wallet_ID = @walletId";
                DataList = DbHelper.GetTable(sql + " ORDER BY Provider_ID", new { IsEnabled = true, walletId })
                    .Rows.Cast<DataRow>().Select(Map).ToList();
            });
        }

        public void Insert(UTIL_Provider provider)
        {
            Run(() =>
            {
                // IsEnabled is forced to true whatever the model holds, and IdUserModified is not
                // written on insert.
                InsertedId = DbHelper.Insert(
                    "INSERT INTO UTIL_Provider (ProviderName, RFC, ConceptCustom, IsForeign, IsAduanal, IsServicios, DiscountMXN, DiscountUSD, BankName, Clabe, BankNameUSD, ClabeUSD, Address, Description, IsEnabled, IdUserCreated) " +
                    "VALUES (@ProviderName, @RFC, @ConceptCustom, @IsForeign, @IsAduanal, @IsServicios, @DiscountMXN, @DiscountUSD, @BankName, @Clabe, @BankNameUSD, @ClabeUSD, @Address, @Description, @IsEnabled, @IdUserCreated)",
                    new
                    {
                        provider.ProviderName, provider.RFC, provider.ConceptCustom, provider.IsForeign, provider.IsAduanal, provider.IsServicios,
                        provider.DiscountMXN, provider.DiscountUSD, provider.BankName, provider.Clabe, provider.BankNameUSD, provider.ClabeUSD,
                        provider.Address, provider.Description, IsEnabled = true, provider.IdUserCreated
                    });
            });
        }

        public void Update(UTIL_Provider provider)
        {
            Run(() =>
            {
                // IsEnabled and IdUserCreated are left untouched, so an update never re-enables a
                // disabled provider.
                DbHelper.Execute(
                    "UPDATE UTIL_Provider SET ProviderName = @ProviderName, RFC = @RFC, ConceptCustom = @ConceptCustom, IsForeign = @IsForeign, IsAduanal = @IsAduanal, " +
                    "IsServicios = @IsServicios, DiscountMXN = @DiscountMXN, DiscountUSD = @DiscountUSD, BankName = @BankName, Clabe = @Clabe, BankNameUSD = @BankNameUSD, " +
                    "ClabeUSD = @ClabeUSD, Address = @Address, Description = @Description, IdUserModified = @IdUserModified WHERE Provider_ID = @Provider_ID",
                    new
                    {
                        provider.ProviderName, provider.RFC, provider.ConceptCustom, provider.IsForeign, provider.IsAduanal, provider.IsServicios,
                        provider.DiscountMXN, provider.DiscountUSD, provider.BankName, provider.Clabe, provider.BankNameUSD, provider.ClabeUSD,
                        provider.Address, provider.Description, provider.IdUserModified, provider.Provider_ID
                    });
                // Set to the provider's own id so that callers read InsertedId the same way after
                // either Insert or Update.
                InsertedId = provider.Provider_ID;
            });
        }

        public void Disable(int providerId, int idUsuario)
        {
            Run(() =>
            {
                // Only IsEnabled and the modifying user change. The row stays, but GetAllBy, which
                // asks for IsEnabled true, stops returning it.
                DbHelper.Execute("UPDATE UTIL_Provider SET IsEnabled = @IsEnabled, IdUserModified = @idUsuario WHERE Provider_ID = @providerId",
                    new { IsEnabled = false, idUsuario, providerId });
            });
        }

        private static UTIL_Provider Map(DataRow row)
        {
            // HasChange must stay the last assignment. Each data setter sets HasChange to true and
            // the initializer runs in written order, so moving it up would leave every loaded
            // provider marked as changed. Bit and numeric columns throw on NULL.
            return new UTIL_Provider
            {
                Provider_ID = Convert.ToInt32(row["Provider_ID"]),
                ProviderName = row["ProviderName"] as string,
                RFC = row["RFC"] as string,
                ConceptCustom = row["ConceptCustom"] as string,
                IsForeign = Convert.ToBoolean(row["IsForeign"]),
                IsAduanal = Convert.ToBoolean(row["IsAduanal"]),
                IsServicios = Convert.ToBoolean(row["IsServicios"]),
                DiscountMXN = Convert.ToDouble(row["DiscountMXN"]),
                DiscountUSD = Convert.ToDouble(row["DiscountUSD"]),
                BankName = row["BankName"] as string,
                Clabe = row["Clabe"] as string,
                BankNameUSD = row["BankNameUSD"] as string,
                ClabeUSD = row["ClabeUSD"] as string,
                Address = row["Address"] as string,
                Description = row["Description"] as string,
                HasChange = false
            };
        }
    }
}
