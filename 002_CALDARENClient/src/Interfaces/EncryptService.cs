using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Configuration;

namespace CALDAREN.Client.Interfaces
{
#pragma warning disable CS1591
    /// <summary>
    /// AES-256-CBC with a key derived (SHA-256) from the "EncryptionKey" setting; the random IV
    /// travels in front of the ciphertext, so the server reads the value back with the same key.
    /// </summary>
    public class EncryptService : IEncrypt
    {
        private readonly byte[] _key;

        public EncryptService(IConfiguration configuration)
        {
            _key = SHA256.HashData(Encoding.UTF8.GetBytes(configuration["EncryptionKey"]));
        }

        public string EncryptString(string value)
        {
            using var aes = Aes.Create();
            aes.Key = _key;
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), aes.IV);

            var result = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(result, 0);
            cipher.CopyTo(result, aes.IV.Length);

            return Convert.ToBase64String(result);
        }
    }
}
#pragma warning restore CS1591
