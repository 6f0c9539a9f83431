/*
 * One line of Xml.ConceptsXml: quantity, description, ClaveProdServ, unit value, and MXN and USD
 * totals.
 */
namespace Logic.Models.Finance
{
    public class ConceptosXml
    {
        public double Cantidad { get; set; }
        public string Description { get; set; }
        public string ClaveProdServ { get; set; }
        public double TotalMXN { get; set; }
        public double TotalUSD { get; set; }
        public double ValorUnitario { get; set; }
    }
}
