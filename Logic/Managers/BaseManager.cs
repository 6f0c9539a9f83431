namespace Logic.Managers
{
    /// <summary>
    /// Resultado común de los managers: cada llamada fija Success y Message, las consultas llenan DataList
    /// y los Insert cuyo id lee el programa fijan InsertedId.
    /// </summary>
    public abstract class BaseManager<T>
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public List<T> DataList { get; set; } = new List<T>();
        public int InsertedId { get; set; }

        protected void Run(Action action)
        {
            try
            {
                Message = string.Empty;
                action();
                Success = true;
            }
            catch (Exception ex)
            {
                Success = false;
                Message = ex.Message;
            }
        }

        protected TResult Run<TResult>(Func<TResult> function)
        {
            var result = default(TResult);
            Run(() => { result = function(); });
            return result;
        }
    }
}
