using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace Logic.Helpers
{
    /// <summary>
    /// AES con la clave del appSetting EncryptionKey; el mismo texto da siempre el mismo resultado (Base64).
    /// </summary>
    public static class EncryptionHelper
    {
        public static string Encrypt(string plainText)
        {
            var key = SHA256.HashData(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["EncryptionKey"]));
            using var aes = Aes.Create();
            aes.Key = key;
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), key.AsSpan(0, 16)));
        }
    }
}
