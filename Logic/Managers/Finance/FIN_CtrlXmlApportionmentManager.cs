/*
 * Saves the amount apportioned from one invoice to one purchase-list line, as an upsert keyed by
 * Xml_Id and id_ListaCompra.
 */
using Logic.Database;
using Logic.Models.Finance;

namespace Logic.Managers.Finance
{
    /// <summary>
    /// Prorrateo de una factura: el monto que se asigna a cada renglón de su lista de compra.
    /// </summary>
    public class FIN_CtrlXmlApportionmentManager : BaseManager<CtrlXmlApportionment>
    {
        public void Update(CtrlXmlApportionment data)
        {
            Run(() =>
            {
                var parameters = new { Amount = (decimal)data.Amount, data.Moneda, data.IdUserCreated, data.Xml_Id, data.id_ListaCompra };
                // The UPDATE runs first, and a new row is inserted with the same parameters only
                // when it touches no row. An existing row also has its IdUserCreated replaced by
                // the caller's value.
                if (DbHelper.Execute("UPDATE FIN_CtrlXmlApportionment SET Amount = @Amount, Moneda = @Moneda, IdUserCreated = @IdUserCreated " +
                    "WHERE Xml_Id = @Xml_Id AND id_ListaCompra = @id_ListaCompra", parameters) == 0)
                    DbHelper.Execute("INSERT INTO FIN_CtrlXmlApportionment (Xml_Id, id_ListaCompra, Amount, Moneda, IdUserCreated) " +
                        "VALUES (@Xml_Id, @id_ListaCompra, @Amount, @Moneda, @IdUserCreated)", parameters);
            });
        }
    }
}
