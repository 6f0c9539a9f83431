/*
 * One invoice record. It holds provider and receiver RFCs, currency, payment method, MXN and USD
 * totals, UUID, folio, withheld and transferred tax totals with a rate, the file name, the
 * creating user and its ConceptsXml lines. DateFactura is nullable, unlike Debt.DateFactura.
 */
namespace Logic.Models.Finance
{
    public class Xml
    {
        public int Xml_Id { get; set; }
        public DateTime? DateFactura { get; set; }
        public string ProviderName { get; set; }
        public string ProviderRFC { get; set; }
        public string ReceptorRFC { get; set; }
        public string Moneda { get; set; }
        public string MetodoPago { get; set; }
        public double TotalMXN { get; set; }
        public double TotalUSD { get; set; }
        public string PaymentConcept { get; set; }
        public List<ConceptosXml> ConceptsXml { get; set; }
        public string UUID { get; set; }
        public string Folio { get; set; }
        public double TotalRetenciones { get; set; }
        public double TotalImpuestosTransladados { get; set; }
        public double TasaCuota { get; set; }
        public string FileName { get; set; }
        public int IdUserCreated { get; set; }
    }
}
