/*
 * Writes one UTIL_ErrorLog row with the user, message and date taken from the given log, running
 * the insert inside the inherited Run.
 */
using Logic.Database;
using Logic.Models.Util;

namespace Logic.Managers.Util
{
    public class UTIL_ErrorLogManager : BaseManager<UTIL_ErrorLog>
    {
        public void Insert(UTIL_ErrorLog log)
        {
            Run(() => DbHelper.Execute("INSERT INTO UTIL_ErrorLog (IdUser, ErrorMessage, LogDate) VALUES (@IdUser, @ErrorMessage, @LogDate)",
                new { log.IdUser, log.ErrorMessage, log.LogDate }));
        }
    }
}
