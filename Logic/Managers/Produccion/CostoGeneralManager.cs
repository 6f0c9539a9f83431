/*
 * Loads the Costo_General rows that belong to one CtrlLotesDebt_Id and maps each one onto a
 * Costo_General, ordered by Id_Palletizado. The result is stored in the inherited DataList and
 * also returned, so callers can read either.
 */
using System.Data;
using Logic.Database;
using Logic.Models;

namespace Logic.Managers.Produccion
{
    /// <summary>Lotes con sus pesadas, descuentos e importes (Costo_General) de una determinación.</summary>
    public class CostoGeneralManager : BaseManager<Costo_General>
    {
        public List<Costo_General> GetAllBy(int ctrlLotesDebtId)
        {
            // DataList is reset before Run so that rows from an earlier call are not left behind
            // if the lambda stops before its assignment.
            DataList = new List<Costo_General>();
            Run(() =>
            {
                var table = DbHelper.GetTable(
                    @"SELECT Fecha, Id_Palletizado, Productor, Huerto, Acopio, Pesada1, Pesada2, Pesada3, KgDese, KgDesh, KgGolp,
                             KgMarc, KgMues, DiscountTrash, TotalPagarImporteMX, TotalPagar
                      FROM Costo_General WHERE CtrlLotesDebt_Id = @ctrlLotesDebtId ORDER BY Id_Palletizado",
                    new { ctrlLotesDebtId });
                // Date and numeric columns go through Convert, which throws InvalidCastException
                // on a NULL (DBNull) value, so those columns must be filled. Text columns use as
                // string, which turns NULL into null.
                DataList = table.AsEnumerable().Select(row => new Costo_General
                {
                    Fecha = Convert.ToDateTime(row["Fecha"]),
                    Id_Palletizado = Convert.ToInt32(row["Id_Palletizado"]),
                    Productor = row["Productor"] as string,
                    Huerto = row["Huerto"] as string,
                    Acopio = row["Acopio"] as string,
                    Pesada1 = Convert.ToDouble(row["Pesada1"]),
                    Pesada2 = Convert.ToDouble(row["Pesada2"]),
                    Pesada3 = Convert.ToDouble(row["Pesada3"]),
                    KgDese = Convert.ToDouble(row["KgDese"]),
                    KgDesh = Convert.ToDouble(row["KgDesh"]),
                    KgGolp = Convert.ToDouble(row["KgGolp"]),
                    KgMarc = Convert.ToDouble(row["KgMarc"]),
                    KgMues = Convert.ToDouble(row["KgMues"]),
                    DiscountTrash = Convert.ToDouble(row["DiscountTrash"]),
                    TotalPagarImporteMX = Convert.ToDouble(row["TotalPagarImporteMX"]),
                    TotalPagar = Convert.ToDouble(row["TotalPagar"])
                }).ToList();
            });
            return DataList;
        }
    }
}
