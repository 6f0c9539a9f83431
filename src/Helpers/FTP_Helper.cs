using System;
using System.IO;
using System.Net;

namespace BrataVan.Helpers
{
    /// <summary>
    /// Uploads one local file per call to an FTP server using credentials fixed in the constructor.
    /// </summary>
    public class FTP_Helper
    {
        private string ftpHost;
        private string ftpUsername;
        private string ftpPassword;

        // Constructor que inicializa las credenciales
        public FTP_Helper()
        {
            ftpHost = "ftp://203.0.113.12";
            ftpUsername = "FTP_USERNAME";
            ftpPassword = "FTP_PASSWORD";
        }

        // Método para subir un archivo al FTP a partir de una ruta absoluta
        public bool SaveFile(string localFilePath, string rutaFinal)
        {
            // Every failure, including a bad URI, a missing local file or a server rejection,
            // returns false, so callers can tell that the upload failed.
            try
            {
                // Limpiar la ruta final para asegurarse de que solo contiene el directorio remoto
                rutaFinal = rutaFinal.Replace("\\", "/");  // Asegurarnos de usar "/" en lugar de "\\" en FTP

                // Crear la solicitud FTP
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(rutaFinal);
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(ftpUsername, ftpPassword);

                // Leer el archivo local
                byte[] fileContents = File.ReadAllBytes(localFilePath);
                // The whole file is read into memory first so ContentLength can be set before the
                // request stream opens.
                request.ContentLength = fileContents.Length;

                // Escribir el archivo en el stream de la solicitud
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(fileContents, 0, fileContents.Length);
                }

                // Obtener la respuesta de la operación
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    Console.WriteLine($"Upload complete. Status: {response.StatusDescription}");
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
