/*
 * Tests that the requisition PDF helper writes the header fields, line items and signer blocks.
 * Each run writes placeholder logo and signature images under the configured FilePath, then
 * generates a PDF in a temp folder. It reads the PDF's text back through the external pdftotext
 * tool. A second test expects an exception when the requester's signature image does not exist.
 */
using System.Configuration;
using System.Diagnostics;
using BrataVan.Helpers;
using Xunit;

namespace BrataVan.Tests;

public class PdfReporterTests
{
    // A 1x1 PNG.
    private static readonly byte[] Png = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

    /// <summary>
    /// Builds the path by joining the FilePath app setting and the relative path as plain strings,
    /// so relative must start with a separator. Missing folders are created first so the write
    /// works on a fresh setup.
    /// </summary>
    private static void WriteImage(string relative)
    {
        var path = ConfigurationManager.AppSettings["FilePath"] + relative;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, Png);
    }

    [Theory]
    [InlineData("/firmas/gerente.png", "/firmas/compras.png")]
    [InlineData("/firmas/gerente.png", "")]
    [InlineData("", "")]
    public void CreateRequi_PDF_WritesHeaderItemsAndSigners(string gerenteFirma, string comprasFirma)
    {
        // All four images are written whatever the theory row, so only the signature paths given
        // to the constructor decide which signer blocks appear.
        WriteImage("/REQUISICIONES/assets/logo requisiciones.png");
        WriteImage("/firmas/solicitante.png");
        WriteImage("/firmas/gerente.png");
        WriteImage("/firmas/compras.png");
        var partidas = new List<Dictionary<string, string>>
        {
            new() { ["Quantity"] = "3", ["UnidadMedida"] = "PIEZA", ["ProductName"] = "Guantes", ["Motive"] = "Cosecha" },
            new() { ["Quantity"] = "12", ["UnidadMedida"] = "LITRO", ["ProductName"] = "Diesel", ["Motive"] = "Tractores" },
        };
        var pdf = Path.Combine(Directory.CreateTempSubdirectory().FullName, "requi.pdf");

        new PDFReporterHelper("R-77", "Berries", "10/05/2024", "Planta Norte", "Urgente",
            "/firmas/solicitante.png", gerenteFirma, comprasFirma, partidas,
            "Ana Ruiz", "Luis Paz", "Eva Sol").CreateRequi_PDF(pdf);

        var text = PdfText(pdf);
        foreach (var expected in new[] { "REQUISICIÓN PLANTA NORTE", "FOLIO REQUISICIÓN: R-77", "SEGMENTO NEGOCIO:Berries",
                     "FECHA SOLICITUD: 10/05/2024", "UNIDAD NEGOCIO: Planta Norte", "Urgente",
                     "PIEZA", "Guantes", "Cosecha", "LITRO", "Diesel", "Tractores",
                     "SOLICITANTE", "Ana Ruiz", "AUTORIZÓ", "Luis Paz" })
            Assert.Contains(expected, text);
        // The purchasing label and signer name must appear exactly when a purchasing signature
        // path is given. For the second and third rows the expected value is false.
        Assert.Equal(comprasFirma != "", text.Contains("COMPRAS") && text.Contains("Eva Sol"));
    }

    [Fact]
    public void CreateRequi_PDF_MissingSignatureImage_Throws()
    {
        WriteImage("/REQUISICIONES/assets/logo requisiciones.png");
        var pdf = Path.Combine(Directory.CreateTempSubdirectory().FullName, "requi.pdf");
        var helper = new PDFReporterHelper("R-78", "Berries", "10/05/2024", "Planta Norte", "", "/firmas/no-existe.png", "",
            "", new List<Dictionary<string, string>>(), "Ana Ruiz", "", "");

        // Any exception type passes; the test does not pin which one is thrown.
        Assert.ThrowsAny<Exception>(() => helper.CreateRequi_PDF(pdf));
    }

    private static string PdfText(string pdf)
    {
        // The "-" output argument makes pdftotext write to standard output, and pdftotext must be
        // on the PATH. Output is read fully before WaitForExit so a full pipe buffer cannot stall
        // the child process.
        using var process = Process.Start(new ProcessStartInfo("pdftotext", $"\"{pdf}\" -") { RedirectStandardOutput = true });
        var text = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return text;
    }
}
