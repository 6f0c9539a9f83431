/*
 * Reads an invoice with XmlHelper, stores it through FIN_XmlManager and queries the database to
 * check that both concepts were saved under its UUID. A second insert of the same file must fail
 * with a message naming the UUID. That message is then written to the error log and found again by
 * an exact match, all against a live database through DbHelper.
 */
using BrataVan.Helpers;
using Logic.Database;
using Logic.Managers;
using Logic.Managers.Util;
using Logic.Models.Util;
using Xunit;

namespace BrataVan.Tests;

public class XmlUploadTests
{
    [Fact]
    public void UploadedInvoice_IsStoredWithConcepts_RepeatFailsAndIsLogged()
    {
        // A fresh upper-case GUID keeps this invoice's UUID apart from rows left by earlier runs,
        // so the first insert is not refused as a repeat.
        var uuid = Guid.NewGuid().ToString().ToUpper();
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "factura.xml");
        File.WriteAllText(path, $"""
            <cfdi:Comprobante xmlns:cfdi="http://www.sat.gob.mx/cfd/4" TipoDeComprobante="I" Moneda="MXN" Total="1160" MetodoPago="PUE" Folio="A1">
              <cfdi:Emisor Rfc="EMI010101AAA" Nombre="Empaques SA" /><cfdi:Receptor Rfc="REC010101AAA" />
              <cfdi:Conceptos>
                <cfdi:Concepto Descripcion="Caja" ClaveProdServ="24112700" Cantidad="10" ValorUnitario="50" Importe="500" />
                <cfdi:Concepto Descripcion="Tarima" ClaveProdServ="24112500" Cantidad="5" ValorUnitario="100" Importe="500" />
              </cfdi:Conceptos>
              <cfdi:Complemento><tfd:TimbreFiscalDigital xmlns:tfd="http://www.sat.gob.mx/TimbreFiscalDigital" UUID="{uuid}" /></cfdi:Complemento>
            </cfdi:Comprobante>
            """);
        var model = XmlHelper.GetModel(path, "factura.xml");
        model.FileName = $"{model.UUID}_{model.Xml_Id}";
        var manager = new FIN_XmlManager();

        manager.Insert(model);
        Assert.True(manager.Success, manager.Message);
        // COUNT(*) comes back as a long, hence 2L, and joining on this run's UUID counts only its
        // concepts.
        Assert.Equal(2L, DbHelper.Scalar("SELECT COUNT(*) FROM FIN_ConceptosXml c JOIN FIN_Xml x ON x.Xml_Id = c.Xml_Id WHERE x.UUID = @uuid", new { uuid }));

        // Re-reading the file gives a new model with the same UUID, so this insert is expected to
        // fail.
        manager.Insert(XmlHelper.GetModel(path, "factura.xml"));
        Assert.False(manager.Success);
        Assert.Contains(uuid, manager.Message);
        new UTIL_ErrorLogManager().Insert(new UTIL_ErrorLog { IdUser = 0, ErrorMessage = manager.Message, LogDate = DateTime.Now });
        // The anonymous property takes its name Message from manager.Message, which matches the
        // @Message parameter.
        Assert.NotNull(DbHelper.Scalar("SELECT LogDate FROM UTIL_ErrorLog WHERE ErrorMessage = @Message", new { manager.Message }));
    }
}
