/*
 * One wallet with its name, its company's id and name, and a MainPhoto text.
 */
namespace Logic.Models.Finance
{
    public class Wallet
    {
        public int Wallet_ID { get; set; }
        public string Name { get; set; }
        public int Id_Empresa { get; set; }
        public string Empresa { get; set; }
        public string MainPhoto { get; set; }
    }
}
