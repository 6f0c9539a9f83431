/*
 * Plain data for one provider movement on a Lote: a concept plus decimal amounts for the total,
 * the price per kilo and the kilos.
 */
namespace Logic.Models.Acopio
{
    public class MovProveedor
    {
        public DateTime Fecha { get; set; }
        public int Lote { get; set; }
        public string Concepto { get; set; }
        public decimal ImporteTotalAPagar { get; set; }
        public decimal PrecioPorKilo { get; set; }
        public decimal KilosTotales { get; set; }
    }
}
