/*
 * One requisition detail: the list line id, material and quantity.
 */
namespace Logic.Models.Shopping
{
    public class RequisicionDetalle
    {
        public int id_ListaCompra { get; set; }
        public string Material { get; set; }
        public double Cantidad { get; set; }
    }
}
