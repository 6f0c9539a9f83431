/*
 * Plain data for one OrdenTramite: ids, name, folio, user and phone, date, a text Estatus and an
 * int IsAprobado.
 */
namespace Logic.Models.Acopio
{
    public class OrdenTramite
    {
        public int IdFolioTramite { get; set; }
        public string Nombre { get; set; }
        public int Folio { get; set; }
        public int Id_Usuario { get; set; }
        public DateTime Fecha { get; set; }
        public string Estatus { get; set; }
        public string Telefono_Usuario { get; set; }
        public int IsAprobado { get; set; }
    }
}
