/*
 * Plain data pairing a document id with a SERVICETYPE text.
 */
namespace Logic.Models.CONTPAQ
{
    public class ClientDebt
    {
        public int IdDocumento { get; set; }
        public string SERVICETYPE { get; set; }
    }
}
