/*
 * One debt as FIN_FrmDebt reads it from the selected rows of its debts grid. It holds MXN and USD
 * totals and pending amounts, provider, concept and currency data, and an IsPayment flag.
 * Per-property errors come from ValidatableModel.
 */
namespace Logic.Models
{
    public class Debt : ValidatableModel
    {
        public int Xml_Id { get; set; }
        public string Folio { get; set; }
        public DateTime DateFactura { get; set; }
        public string ProviderName { get; set; }
        public string RFC { get; set; }
        public string ConceptCustom { get; set; }
        public string PaymentConcept { get; set; }
        public string Moneda { get; set; }
        public double TotalMXN { get; set; }
        public double TotalUSD { get; set; }
        public double PendingMXN { get; set; }
        public double PendingUSD { get; set; }
        public bool IsPayment { get; set; }
        public string segmentoNegocio { get; set; }
        public string UsuarioAutoriza { get; set; }
    }
}
