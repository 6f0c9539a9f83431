namespace Logic.Models.Util
{
    /// <summary>
    /// Week_Id carries the week number. IsActual is computed when the weeks are loaded.
    /// </summary>
    public class UTIL_Week
    {
        public int Week_Id { get; set; }
        public bool IsActual { get; set; }
    }
}
