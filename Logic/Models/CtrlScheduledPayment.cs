/*
 * Plain data for one scheduled payment. It holds MXN and USD totals, the invoice folio and date,
 * and the provider with its RFC and its MXN and USD bank names and CLABEs. It also holds the
 * currency, business segment, authorizing user, IsForeign and OffTime flags, and a Discount.
 */
namespace Logic.Models
{
    public class CtrlScheduledPayment
    {
        public int CtrlScheduledPayment_ID { get; set; }
        public double TotalMXN { get; set; }
        public double TotalUSD { get; set; }
        public string ProviderName { get; set; }
        public string Folio { get; set; }
        public DateTime DateFactura { get; set; }
        public string ConceptCustom { get; set; }
        public string Moneda { get; set; }
        public string segmentoNegocio { get; set; }
        public string UsuarioAutoriza { get; set; }
        public string RFC { get; set; }
        public string BankName { get; set; }
        public string BankNameUSD { get; set; }
        public string Clabe { get; set; }
        public string ClabeUSD { get; set; }
        public bool IsForeign { get; set; }
        public bool OffTime { get; set; }
        public double Discount { get; set; }
    }
}
