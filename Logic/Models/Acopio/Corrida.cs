/*
 * Plain data linking a Folio_Corte and Fecha_Corte to a producer, Huerto, Registro_Huerto, Lote
 * and Fecha_Ingreso_Corrida. It has no logic.
 */
namespace Logic.Models.Acopio
{
    public class Corrida
    {
        public string Folio_Corte { get; set; }
        public DateTime Fecha_Corte { get; set; }
        public string Nombre_Productor { get; set; }
        public string Huerto { get; set; }
        public string Registro_Huerto { get; set; }
        public int Lote { get; set; }
        public DateTime Fecha_Ingreso_Corrida { get; set; }
    }
}
