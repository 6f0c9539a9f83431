/*
 * Plain data for one queued SMS row, which ACO_WebNotificationsManager.Insert writes exactly as
 * given.
 */
namespace Logic.Models.Acopio
{
    public class Notify_SmsPagoProductores
    {
        public int Id_Usuario { get; set; }
        public string Message { get; set; }
        public string Phone_Dest { get; set; }
        public int Status { get; set; }
    }
}
