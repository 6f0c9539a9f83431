namespace Logic.Models.Shopping
{
    public class RequisicionDetalle
    {
        public int id_ListaCompra { get; set; }
    }
}
