/*
 * The share of an invoice amount assigned to one purchase list line. ListaCompraDetalles extends
 * it.
 */
namespace Logic.Models.Finance
{
    public class CtrlXmlApportionment
    {
        public int id_ListaCompra { get; set; }
        public double Amount { get; set; }
        public string Moneda { get; set; }
        public int Xml_Id { get; set; }
        public int IdUserCreated { get; set; }
    }
}
