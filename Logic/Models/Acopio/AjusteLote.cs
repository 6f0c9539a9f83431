/*
 * Plain data for one adjustment to a Lote under an Id_Determinacion, with its text, Importe and
 * Id_Descuento. It has no logic.
 */
namespace Logic.Models.Acopio
{
    public class AjusteLote
    {
        public int Id_Determinacion { get; set; }
        public int Lote { get; set; }
        public string Descripcion { get; set; }
        public string Comentario { get; set; }
        public double Importe { get; set; }
        public int Id_Descuento { get; set; }
    }
}
