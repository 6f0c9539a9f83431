using Logic.Models.Finance;

namespace Logic.Models.Shopping
{
    /// <summary>
    /// Renglón de la lista de compra que cubre una factura, con el monto de la factura que se le asigna.
    /// </summary>
    public class ListaCompraDetalles : CtrlXmlApportionment
    {
        public string Material { get; set; }
        public double Cantidad { get; set; }
    }
}
