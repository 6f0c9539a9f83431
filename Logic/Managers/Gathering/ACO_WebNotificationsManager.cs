/*
 * Queues an SMS to a producer by inserting one Notify_SmsPagoProductores row. The user id,
 * message, destination phone and status are copied exactly as given.
 */
using Logic.Database;
using Logic.Models.Acopio;

namespace Logic.Managers.Gathering
{
    /// <summary>Cola de SMS a productores (Notify_SmsPagoProductores).</summary>
    public class ACO_WebNotificationsManager
    {
        public void Insert(Notify_SmsPagoProductores notify)
        {
            DbHelper.Execute(
                @"INSERT INTO Notify_SmsPagoProductores (Id_Usuario, Message, Phone_Dest, Status)
                  VALUES (@Id_Usuario, @Message, @Phone_Dest, @Status)",
                new { notify.Id_Usuario, notify.Message, notify.Phone_Dest, notify.Status });
        }
    }
}
