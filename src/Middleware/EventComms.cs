namespace BrataVan.Middleware
{
    /// <summary>
    /// Message passed between screens, naming sender and receiver in From and To.
    /// </summary>
    public class EventComms
    {
        public EventComms()
        {
        }

        public int Id { get; set; }
        /// <summary>
        /// Indica si hay que recargar la pantalla una vez completado
        /// </summary>
        public bool Reload { get; set; }

        public string Message { get; set; }
        public string From { get; set; }
        public string To { get; set; }
    }
}
