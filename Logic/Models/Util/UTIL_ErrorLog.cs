/*
 * One error log entry, which UTIL_ErrorLogManager inserts exactly as given.
 */
namespace Logic.Models.Util
{
    public class UTIL_ErrorLog
    {
        public int IdUser { get; set; }
        public string ErrorMessage { get; set; }
        public DateTime LogDate { get; set; }
    }
}
