/*
 * Writes a small CFDI 4.0 invoice to a temporary file and checks what XmlHelper.GetModel reads
 * from it. Each test picks the voucher type, currency and folio attribute. The cases are an income
 * invoice in pesos with a folio, one in dollars without a folio, one with its stamp complement
 * stripped, and a type-E voucher that yields null. Each call to WriteCfdi makes its own temporary
 * directory, so the tests share no file.
 */
using BrataVan.Helpers;
using Xunit;

namespace BrataVan.Tests;

public class XmlHelperTests
{
    private const string Uuid = "6F3A2B1C-1111-4A2B-9C3D-00AA11BB22CC";

    /// <summary>
    /// The folio argument is spliced into the root element as it stands, so callers pass a whole
    /// attribute such as Folio="A-15", or an empty string to leave it out. The tfd prefix is
    /// declared on the root, so removing the Complemento line still leaves well-formed XML.
    /// </summary>
    private static string WriteCfdi(string tipo, string moneda, string folio)
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "f.xml");
        File.WriteAllText(path, $"""
            <cfdi:Comprobante xmlns:cfdi="http://www.sat.gob.mx/cfd/4" xmlns:tfd="http://www.sat.gob.mx/TimbreFiscalDigital"
                Version="4.0" {folio} Fecha="2024-05-10T10:00:00" Moneda="{moneda}" Total="1160.5" MetodoPago="PUE" TipoDeComprobante="{tipo}">
              <cfdi:Emisor Rfc="AAA010101AAA" Nombre="PROVEEDOR SA" />
              <cfdi:Receptor Rfc="BBB020202BBB" Nombre="BRATAVAN" />
              <cfdi:Conceptos>
                <cfdi:Concepto ClaveProdServ="10101500" Cantidad="2" ValorUnitario="250" Importe="500" Descripcion="Fertilizante">
                  <cfdi:Impuestos><cfdi:Traslados><cfdi:Traslado Base="500" TasaOCuota="0.160000" Importe="80" /></cfdi:Traslados></cfdi:Impuestos>
                </cfdi:Concepto>
                <cfdi:Concepto ClaveProdServ="78101800" Cantidad="1" ValorUnitario="500" Importe="500" Descripcion="Flete">
                  <cfdi:Impuestos><cfdi:Traslados><cfdi:Traslado Base="500" TasaOCuota="0.080000" Importe="40" /></cfdi:Traslados></cfdi:Impuestos>
                </cfdi:Concepto>
              </cfdi:Conceptos>
              <cfdi:Impuestos TotalImpuestosRetenidos="40.5" TotalImpuestosTrasladados="120" />
              <cfdi:Complemento><tfd:TimbreFiscalDigital Version="1.1" UUID="{Uuid}" /></cfdi:Complemento>
            </cfdi:Comprobante>
            """);
        return path;
    }

    [Fact]
    public void IncomeInvoice_InPesos_WithFolio()
    {
        var xml = XmlHelper.GetModel(WriteCfdi("I", "MXN", "Folio=\"A-15\""), "f.xml");

        Assert.Equal("PROVEEDOR SA", xml.ProviderName);
        Assert.Equal("AAA010101AAA", xml.ProviderRFC);
        Assert.Equal("BBB020202BBB", xml.ReceptorRFC);
        Assert.Equal("MXN", xml.Moneda);
        // With Moneda MXN the Total of 1160.5 lands in TotalMXN and TotalUSD stays 0, and each
        // concept's amount follows the same split.
        Assert.Equal(1160.5, xml.TotalMXN);
        Assert.Equal(0, xml.TotalUSD);
        // PaymentConcept is expected to be the first concept's description alone, not both
        // descriptions joined.
        Assert.Equal("Fertilizante", xml.PaymentConcept);
        Assert.Equal(new[] { "Fertilizante", "Flete" }, xml.ConceptsXml.Select(c => c.Description));
        var first = xml.ConceptsXml[0];
        Assert.Equal(("10101500", 2d, 250d, 500d, 0d), (first.ClaveProdServ, first.Cantidad, first.ValorUnitario, first.TotalMXN, first.TotalUSD));
        Assert.Equal(Uuid, xml.UUID);
        Assert.Equal("A-15", xml.Folio);
        Assert.Equal(40.5, xml.TotalRetenciones);
        Assert.Equal(120, xml.TotalImpuestosTransladados);
        // The first concept's transfer rate of 0.160000 is expected as 0.16, even though the
        // second concept carries 0.080000.
        Assert.Equal(0.16, xml.TasaCuota);
    }

    [Fact]
    public void IncomeInvoice_InDollars_WithoutFolio_TakesUuidUpToLastDash()
    {
        var xml = XmlHelper.GetModel(WriteCfdi("I", "USD", ""), "f.xml");

        Assert.Equal(1160.5, xml.TotalUSD);
        Assert.Equal(0, xml.TotalMXN);
        Assert.All(xml.ConceptsXml, c => Assert.Equal((500d, 0d), (c.TotalUSD, c.TotalMXN)));
        // With no Folio attribute, the folio is the UUID cut before its last dash, so
        // 6F3A2B1C-1111-4A2B-9C3D-00AA11BB22CC becomes 6F3A2B1C-1111-4A2B-9C3D.
        Assert.Equal("6F3A2B1C-1111-4A2B-9C3D", xml.Folio);
    }

    [Fact]
    public void IncomeInvoice_WithoutComplemento_IsReadWithoutUuid()
    {
        var path = WriteCfdi("I", "MXN", "");
        // Drops the one line that holds both Complemento tags and the stamp, so the file has no
        // UUID but still parses.
        File.WriteAllLines(path, File.ReadAllLines(path).Where(l => !l.Contains("Complemento")));

        var xml = XmlHelper.GetModel(path, "f.xml");

        Assert.Null(xml.UUID);
        Assert.Equal(1160.5, xml.TotalMXN);
    }

    [Theory]
    [InlineData("E")]
    public void OtherVoucherType_GivesNull(string tipo)
    {
        // A voucher of type E gives no model at all, rather than a model with empty fields.
        Assert.Null(XmlHelper.GetModel(WriteCfdi(tipo, "MXN", ""), "f.xml"));
    }
}
