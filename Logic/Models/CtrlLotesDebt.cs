/*
 * One CtrlLotesDebt entry with its description and its TotalPagar and TotalPagarDescuento amounts.
 */
namespace Logic.Models
{
    public class CtrlLotesDebt
    {
        public int CtrlLotesDebt_Id { get; set; }
        public double TotalPagar { get; set; }
        public double TotalPagarDescuento { get; set; }
        public string Description { get; set; }
    }
}
