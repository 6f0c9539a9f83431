/*
 * Plain data describing one file: its id, path, type, name and a Validacion text. It has no logic.
 */
namespace Logic.Models.Acopio
{
    public class ArchivosDeterminacion
    {
        public int Id_Archivo { get; set; }
        public string Ruta_Archivo { get; set; }
        public string Tipo_Archivo { get; set; }
        public string Nombre_Archivo { get; set; }
        public string Validacion { get; set; }
    }
}
