using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.WebUtilities;

namespace WebApplication1.Models
{
    /// <summary>
    /// Protects a record id for use in a URL: AES with a key made when the process starts, so a
    /// link is good until the program restarts.
    /// </summary>
    public static class UrlEncryptionValnelorHelper
    {
        private static readonly byte[] Key = RandomNumberGenerator.GetBytes(32);

        public static string Encrypt(string plainText)
        {
            using var aes = Aes.Create();
            aes.Key = Key;
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            return WebEncoders.Base64UrlEncode(aes.IV.Concat(cipher).ToArray());
        }

        public static string Decrypt(string cipherText)
        {
            byte[] data = WebEncoders.Base64UrlDecode(cipherText);
            using var aes = Aes.Create();
            aes.Key = Key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
        }
    }
}
