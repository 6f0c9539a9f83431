/*
 * One set of a provider's bank data within a wallet: MXN and USD bank names and CLABEs, a
 * reference, an IsPrincipal flag and the creating and modifying users. Errors come from
 * ValidatableModel.
 */
namespace Logic.Models.Finance
{
    public class ProviderDataBank : ValidatableModel
    {
        public int id_providerDataBank { get; set; }
        public int Provider_ID { get; set; }
        public int Wallet_ID { get; set; }
        public string BankNameMXN { get; set; }
        public string ClabeMXN { get; set; }
        public string BankNameUSD { get; set; }
        public string ClabeUSD { get; set; }
        public string Referencia { get; set; }
        public bool IsPrincipal { get; set; }
        public int IdUserCreated { get; set; }
        public int IdUserModified { get; set; }
    }
}
