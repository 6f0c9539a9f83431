namespace Logic.Models.CONTPAQ
{
    public class ClientDebt
    {
        public string SERVICETYPE { get; set; }
    }
}
