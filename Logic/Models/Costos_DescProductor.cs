/*
 * Plain data: a named Descuento, held as float, tied to one Id_Paletizado.
 */
namespace Logic.Models
{
    public class Costos_DescProductor
    {
        public int Id_DesctoProductor { get; set; }
        public string Concepto { get; set; }
        public float Descuento { get; set; }
        public int Id_Paletizado { get; set; }
    }
}
