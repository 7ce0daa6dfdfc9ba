using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DispenseAlpacaWindowsService.Helper
{
    /// <summary>
    /// Decrypts setting values stored as Base64 text of AES-256-CBC (PKCS7 padding) ciphertext.
    /// The README shows the openssl command that makes such a value.
    /// </summary>
    public static class EncryptHelper
    {
        private static readonly byte[] Key = Convert.FromBase64String("a+8yssp3fZkCpks7+afraOOS+f306/+OwN2G/NOrZvI=");
        private static readonly byte[] IV = Convert.FromBase64String("01wE2QEXwXiyBuThxB3DIQ==");

        public static string DecryptString(string cipherText)
        {
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(Key, IV))
            using (var stream = new CryptoStream(new MemoryStream(Convert.FromBase64String(cipherText)), decryptor, CryptoStreamMode.Read))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
