namespace Logic.Models.Shopping
{
    public class ListaCompraDetalles
    {
        public int id_ListaCompra { get; set; }
    }
}
