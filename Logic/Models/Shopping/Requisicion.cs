/*
 * Holds only a requisition id, the one column GetRequisition loads.
 */
namespace Logic.Models.Shopping
{
    public class Requisicion
    {
        public int id_requi { get; set; }
    }
}
