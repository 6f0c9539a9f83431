/*
 * Reads the purchase list lines and requisitions tied to one invoice Xml_Id. GetAllBy merges two
 * queries into DataList: the apportioned amounts from FIN_CtrlXmlApportionment, keyed by
 * id_ListaCompra, and the list lines, which are read with DbHelper.Compras. GetRequisition finds
 * the requisitions that have any detail on those lines. GetRequisitionPartidas then reads one
 * requisition's details.
 */
using System.Data;
using Logic.Database;
using Logic.Models.Shopping;

namespace Logic.Managers.Shopping
{
    /// <summary>
    /// Lista de compra y requisiciones (ComprasConnection) que cubre una factura.
    /// </summary>
    public class SHOP_ListaCompraManager : BaseManager<ListaCompraDetalles>
    {
        /// <summary>Los renglones de la lista de compra de la factura, con el monto que ya se les asignó.</summary>
        public void GetAllBy(int xmlId)
        {
            // If Run yields null, DataList becomes an empty list instead of null.
            DataList = Run(() =>
            {
                // ToDictionary throws if the same id_ListaCompra appears twice for one Xml_Id, so
                // each line may have at most one apportionment row. This query passes no
                // DbHelper.Compras argument; the next one does.
                var amounts = DbHelper.GetTable("SELECT id_ListaCompra, Amount FROM FIN_CtrlXmlApportionment WHERE Xml_Id = @xmlId", new { xmlId })
                    .Rows.Cast<DataRow>().ToDictionary(r => Convert.ToInt32(r["id_ListaCompra"]), r => Convert.ToDouble(r["Amount"]));
                return DbHelper.GetTable("SELECT id_ListaCompra, Material, Cantidad FROM SHOP_ListaCompra WHERE Xml_Id = @xmlId ORDER BY id_ListaCompra",
                    new { xmlId }, DbHelper.Compras).Rows.Cast<DataRow>().Select(row => new ListaCompraDetalles
                    {
                        id_ListaCompra = Convert.ToInt32(row["id_ListaCompra"]),
                        Material = row["Material"] as string,
                        Cantidad = Convert.ToDouble(row["Cantidad"]),
                        Xml_Id = xmlId,
                        Amount = amounts.GetValueOrDefault(Convert.ToInt32(row["id_ListaCompra"]))
                    }).ToList();
            }) ?? new List<ListaCompraDetalles>();
        }

        /// <summary>Las requisiciones con alguna partida en la lista de compra de la factura.</summary>
        public List<Requisicion> GetRequisition(int xmlId)
        {
            // Using IN instead of a join means that several matching details do not repeat a
            // requisition row. Only id_requi is loaded.
            return Run(() => DbHelper.GetTable(
                "SELECT r.id_requi FROM SHOP_Requisicion r WHERE r.id_requi IN (SELECT d.id_requi FROM SHOP_RequisicionDetalle d " +
                "JOIN SHOP_ListaCompra l ON l.id_ListaCompra = d.id_ListaCompra WHERE l.Xml_Id = @xmlId) ORDER BY r.id_requi",
                new { xmlId }, DbHelper.Compras).Rows.Cast<DataRow>().Select(row => new Requisicion
                {
                    id_requi = Convert.ToInt32(row["id_requi"])
                }).ToList());
        }

        public List<RequisicionDetalle> GetRequisitionPartidas(int idRequi)
        {
            return Run(() => DbHelper.GetTable(
                "SELECT id_ListaCompra, Material, Cantidad FROM SHOP_RequisicionDetalle WHERE id_requi = @idRequi ORDER BY id_partida",
                new { idRequi }, DbHelper.Compras).Rows.Cast<DataRow>().Select(row => new RequisicionDetalle
                {
                    id_ListaCompra = row["id_ListaCompra"] as int? ?? 0,
                    Material = row["Material"] as string,
                    Cantidad = Convert.ToDouble(row["Cantidad"])
                }).ToList());
        }
    }
}
