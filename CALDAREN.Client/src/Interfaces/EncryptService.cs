using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Configuration;

namespace CALDAREN.Client.Interfaces
{
#pragma warning disable CS1591
    /// <summary>
    /// Encrypts with the "EncryptionKey" setting so the server can read the value back. The
    /// browser's runtime offers hashing but no AES, so the cipher is HMAC-SHA256 in counter mode:
    /// random 16-byte IV, the text XORed with HMAC(key, IV + block number), then an HMAC tag over
    /// IV and ciphertext; Base64 of IV + ciphertext + tag.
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
            var iv = RandomNumberGenerator.GetBytes(16);
            var cipher = Encoding.UTF8.GetBytes(value);
            for (int block = 0; block * 32 < cipher.Length; block++)
            {
                var keyStream = HMACSHA256.HashData(_key, iv.Concat(BitConverter.GetBytes(block)).ToArray());
                for (int i = block * 32; i < Math.Min(cipher.Length, block * 32 + 32); i++)
                {
                    cipher[i] ^= keyStream[i - block * 32];
                }
            }
            var tag = HMACSHA256.HashData(_key, iv.Concat(cipher).ToArray());

            return Convert.ToBase64String(iv.Concat(cipher).Concat(tag).ToArray());
        }
    }
}
#pragma warning restore CS1591
