/*
 * One budgeted Importe for an account and Segmento in a given Anio and Mes, along with the
 * authorized amount and a flag.
 */
namespace Logic.Models.Contraloria
{
    public class BudgetedAccounts
    {
        public int IdBudgetedAccount { get; set; }
        public string BudgetAccount { get; set; }
        public string Segmento { get; set; }
        public int Anio { get; set; }
        public int Mes { get; set; }
        public double Importe { get; set; }
        public double ImporteAutorizado { get; set; }
        public bool Autorizado { get; set; }
    }
}
