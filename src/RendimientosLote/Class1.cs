using System.Diagnostics;
using System.IO;

namespace RendimientosLote
{
    /// <summary>Convierte un libro de Excel a PDF con LibreOffice (soffice en modo headless).</summary>
    public class Class1
    {
        public bool ExportarExcelaPDF(string excelPath, string pdfPath)
        {
            string outDir = Path.GetDirectoryName(Path.GetFullPath(pdfPath));
            string madePdf = Path.Combine(outDir, Path.GetFileNameWithoutExtension(excelPath) + ".pdf");
            // Un perfil propio por conversión, para que otra instancia abierta de LibreOffice no la tome.
            string profile = Path.Combine(Path.GetTempPath(), "soffice_" + Guid.NewGuid().ToString("N"));
            try
            {
                if (File.Exists(pdfPath))
                {
                    File.Delete(pdfPath);
                }
                var startInfo = new ProcessStartInfo("soffice") { UseShellExecute = false, RedirectStandardOutput = true };
                foreach (string arg in new[] { "-env:UserInstallation=" + new Uri(profile).AbsoluteUri, "--headless", "--convert-to", "pdf", "--outdir", outDir, excelPath })
                {
                    startInfo.ArgumentList.Add(arg);
                }
                using (Process process = Process.Start(startInfo))
                {
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }
                if (File.Exists(madePdf) && !string.Equals(madePdf, Path.GetFullPath(pdfPath)))
                {
                    File.Move(madePdf, pdfPath, true);
                }
                return File.Exists(pdfPath);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (Directory.Exists(profile))
                {
                    Directory.Delete(profile, true);
                }
            }
        }
    }
}
