namespace Logic.Models.Auth
{
    /// <summary>Lo que FrmHome recibe de un inicio de sesión válido.</summary>
    public class AUT_User
    {
        public int Id_User { get; set; }
        public bool EnableFinances { get; set; }
        public bool EnableShopping { get; set; }
        public bool EnableBudgets { get; set; }
        public bool IsSuperUser { get; set; }
    }
}
