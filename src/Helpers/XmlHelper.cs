/*
 * Reads a CFDI invoice XML file into an Xml model. GetModel loads the file and passes the document
 * to GetXmlNodes. GetXmlNodes accepts only vouchers of type "I" and returns null for any other
 * type. For accepted vouchers it fills issuer and receiver data, currency, totals, line items,
 * UUID, folio and tax figures. GetNamespace finds the namespace of the digital stamp inside the
 * Complemento element. A missing optional attribute becomes an empty string or zero, and amounts
 * are parsed with the invariant culture.
 */
using Logic.Models.Finance;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace BrataVan.Helpers;

public static class XmlHelper
{
    public static Xml GetModel(string pathFile, string fileName)
    {
        // Cargar el XML
        XDocument xmlDoc = XDocument.Load(pathFile);

        return GetXmlNodes(xmlDoc, fileName);
    }
    private static Xml GetXmlNodes(XDocument xmlDoc, string fileName)
    {
        var rootNode = xmlDoc.Root;
        // The cfdi namespace URI comes from the root's own xmlns:cfdi declaration rather than a
        // fixed value, so elements are matched in whatever URI the file declares.
        var xmlnsCfdi = xmlDoc.Root.Attribute(XNamespace.Xmlns + "cfdi");
        XNamespace nsCfdi = (XNamespace)xmlnsCfdi.Value;

        var model = new Xml();

        var tipo_comprobante = rootNode.Attribute("TipoDeComprobante") != null ? rootNode.Attribute("TipoDeComprobante").Value : string.Empty;

        // A missing TipoDeComprobante reads as an empty string and also returns null before any
        // other field is read.
        if (!tipo_comprobante.Equals("I"))
        {
            return null;
        }
        model.DateFactura = rootNode.Attribute("Fecha") == null ? null : DateTime.Parse(rootNode.Attribute("Fecha").Value);

        // Parse and set values with defaults if needed
        var emisorNode = xmlDoc.Descendants(nsCfdi + "Emisor").FirstOrDefault();
        model.ProviderName = emisorNode.Attribute("Nombre") != null ? emisorNode.Attribute("Nombre").Value : "";
        model.ProviderRFC = emisorNode.Attribute("Rfc") != null ? emisorNode.Attribute("Rfc").Value : "";

        var receptorNode = xmlDoc.Descendants(nsCfdi + "Receptor").FirstOrDefault();
        model.ReceptorRFC = receptorNode.Attribute("Rfc") != null ? receptorNode.Attribute("Rfc").Value : "";
        model.Moneda = rootNode.Attribute("Moneda") != null ? rootNode.Attribute("Moneda").Value : "";
        model.MetodoPago = rootNode.Attribute("MetodoPago") != null ? rootNode.Attribute("MetodoPago").Value : "";
        // The header Total goes to TotalMXN or TotalUSD according to the currency. Any other
        // currency code leaves both totals at their defaults.
        if (model.Moneda.Equals("MXN"))
        {
            model.TotalMXN = rootNode.Attribute("Total") != null ? double.Parse(rootNode.Attribute("Total").Value, CultureInfo.InvariantCulture) : 0;
        }
        else if (model.Moneda.Equals("USD"))
        {
            model.TotalUSD = rootNode.Attribute("Total") != null ? double.Parse(rootNode.Attribute("Total").Value, CultureInfo.InvariantCulture) : 0;
        }


        // PaymentConcept is taken from the first Concepto only. The full list is built separately
        // below.
        var concepto = xmlDoc.Descendants(nsCfdi + "Concepto").FirstOrDefault();
        model.PaymentConcept = concepto.Attribute("Descripcion") != null ? concepto.Attribute("Descripcion").Value : "";
        var conceptos = xmlDoc.Descendants(nsCfdi + "Concepto");

        // ConceptsXml is assigned only when at least one Concepto element exists.
        if (conceptos != null && conceptos.Count() > 0)
        {
            var conceptosList = new List<ConceptosXml>();
            foreach (var item in conceptos)
            {
                string description = item.Attribute("Descripcion") != null ? item.Attribute("Descripcion").Value : "";
                string claveProdServ = item.Attribute("ClaveProdServ") != null ? item.Attribute("ClaveProdServ").Value : "";
                // Amounts are read with the invariant culture, because CFDI writes them with a dot
                // ("1.50") whatever the machine's culture.
                double cantidad = item.Attribute("Cantidad") != null ? double.Parse(item.Attribute("Cantidad").Value, CultureInfo.InvariantCulture) : 0;
                double total = item.Attribute("Importe") != null ? double.Parse(item.Attribute("Importe").Value, CultureInfo.InvariantCulture) : 0;
                double valorUnitario = item.Attribute("ValorUnitario") != null ? double.Parse(item.Attribute("ValorUnitario").Value, CultureInfo.InvariantCulture) : 0;

                // Each line's Importe goes into the total field that matches the invoice currency,
                // following the same rule as the header total.
                conceptosList.Add(new ConceptosXml
                {
                    Cantidad = cantidad,
                    Description = description,
                    ClaveProdServ = claveProdServ,
                    TotalMXN = model.Moneda.Equals("MXN") ? total : 0,
                    TotalUSD = model.Moneda.Equals("USD") ? total : 0,
                    ValorUnitario = valorUnitario,
                });


            }
            model.ConceptsXml = conceptosList;

        }
        // Extraer el UUID
        var complementoNode = xmlDoc.Descendants(nsCfdi + "Complemento").FirstOrDefault();

        // UUID and Folio are set only when Complemento exists and has child elements. Otherwise
        // both keep their defaults.
        if (complementoNode != null && complementoNode.HasElements)
        {
            // Si existe el nodo Complemento, continuar extrayendo el UUID
            XNamespace nsTfd = GetNamespace(new XDocument(complementoNode), "TimbreFiscalDigital");
            // The stamp namespace is found inside Complemento, but the stamp element itself is
            // searched for across the whole document.
            var timbreFiscalDigital = xmlDoc.Descendants(nsTfd + "TimbreFiscalDigital").FirstOrDefault();
            model.UUID = timbreFiscalDigital.Attribute("UUID").Value;

            // Intentar obtener el folio del atributo "Folio"
            if (rootNode.Attribute("Folio") != null)
            {
                model.Folio = rootNode.Attribute("Folio").Value;
            }
            else
            {
                // Si no existe el atributo "Folio", dividir el UUID y usar la primera parte
                int indexOfLastDash = model.UUID.LastIndexOf("-");
                // Without a Folio attribute, the folio is the UUID minus its last segment.
                // Example: "AAAAAAAA-BBBB-CCCC-DDDD-EEEEEEEEEEEE" becomes
                // "AAAAAAAA-BBBB-CCCC-DDDD".
                string folio = model.UUID.Substring(0, indexOfLastDash);
                model.Folio = folio;
            }
        }

        // Impuestos section
        var impuestosNode = xmlDoc.Descendants(nsCfdi + "Impuestos");
        if (impuestosNode != null && impuestosNode.Count() > 0)
        {
            // Descendants matches every Impuestos element at any depth. Each one that carries a
            // total attribute overwrites the model value, so the last one in document order wins.
            foreach (var item in impuestosNode)
            {
                if (item.Attribute("TotalImpuestosRetenidos") != null)
                {
                    model.TotalRetenciones = double.Parse(item.Attribute("TotalImpuestosRetenidos").Value, CultureInfo.InvariantCulture);
                }
                if (item.Attribute("TotalImpuestosTrasladados") != null)
                {
                    model.TotalImpuestosTransladados = double.Parse(item.Attribute("TotalImpuestosTrasladados").Value, CultureInfo.InvariantCulture);
                }
            }
        }
        // TasaOCuota is read from the first Traslado in document order. With no Traslado,
        // TasaCuota keeps its default.
        var trasladoNode = xmlDoc.Descendants(nsCfdi + "Traslado").FirstOrDefault();
        if (trasladoNode != null && trasladoNode.Attribute("TasaOCuota") != null)
        {
            model.TasaCuota = double.Parse(trasladoNode.Attribute("TasaOCuota").Value, CultureInfo.InvariantCulture);
        }


        return model;
    }

    /// <summary>
    /// Returns the namespace of the first element, in document order, whose local name matches, or
    /// null when no element matches.
    /// </summary>
    private static XNamespace GetNamespace(XDocument xmlDoc, string elementName)
    {
        // Recorremos todos los elementos del documento XML
        foreach (var element in xmlDoc.Descendants())
        {
            // Si el elemento coincide con el nombre que estamos buscando
            if (element.Name.LocalName == elementName)
            {
                // Retornamos el namespace del elemento encontrado
                return element.Name.Namespace;
            }
        }

        return null; // Devuelve null si no se encuentra el namespace
    }
}
