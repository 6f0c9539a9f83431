/*
 * Groups a provider's code and name with its list of MovProveedor lots.
 */
namespace Logic.Models.Acopio
{
    public class Proveedor
    {
        public string CodeProveedor { get; set; }
        public string NameProveedor { get; set; }
        public List<MovProveedor> Lotes { get; set; }
    }
}
