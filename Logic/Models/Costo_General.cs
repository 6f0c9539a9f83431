/*
 * One lot row as CostoGeneralManager.GetAllBy fills it. It holds the date, Id_Palletizado,
 * producer, Huerto and Acopio, three weighings, five Kg discount amounts, DiscountTrash and the
 * two totals to pay. Every field is a plain property.
 */
namespace Logic.Models
{
    public class Costo_General
    {
        public DateTime Fecha { get; set; }
        public int Id_Palletizado { get; set; }
        public string Productor { get; set; }
        public string Huerto { get; set; }
        public string Acopio { get; set; }
        public double Pesada1 { get; set; }
        public double Pesada2 { get; set; }
        public double Pesada3 { get; set; }
        public double KgDese { get; set; }
        public double KgDesh { get; set; }
        public double KgGolp { get; set; }
        public double KgMarc { get; set; }
        public double KgMues { get; set; }
        public double DiscountTrash { get; set; }
        public double TotalPagarImporteMX { get; set; }
        public double TotalPagar { get; set; }
    }
}
