using System.Diagnostics;
using System.IO;

namespace RendimientosLote
{
    /// <summary>Convierte un libro de Excel a PDF con LibreOffice (soffice en modo headless).</summary>
    public class Class1
    {
        public bool ExportarExcelaPDF(string excelPath, string pdfPath)
        {
            // Un perfil propio por conversión, para que otra instancia abierta de LibreOffice no la tome.
            string profile = Path.Combine(Path.GetTempPath(), "soffice_" + Guid.NewGuid().ToString("N"));
            try
            {
                File.Delete(pdfPath);
                var startInfo = new ProcessStartInfo("soffice");
                foreach (string arg in new[] { "-env:UserInstallation=" + new Uri(profile).AbsoluteUri, "--headless", "--convert-to", "pdf", "--outdir", Path.GetDirectoryName(Path.GetFullPath(pdfPath)), excelPath })
                {
                    startInfo.ArgumentList.Add(arg);
                }
                using (Process process = Process.Start(startInfo))
                {
                    process.WaitForExit();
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
