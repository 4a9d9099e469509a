// Stands in for the product's server: reads the expiry codes the client encrypts.
using System.Security.Cryptography;
using System.Text;

namespace CALDAREN.ServerStub;

/// <summary>
/// The client's scheme read back: the key is SHA-256 of the UTF-8 key setting; the code is Base64
/// of a 16-byte IV, the text XORed with HMAC-SHA256(key, IV + block number) per 32-byte block, and
/// an HMAC-SHA256 tag over IV and ciphertext.
/// </summary>
public static class ExpiryCode
{
    /// <summary>Returns the plain text, or null when the code is not valid for this key.</summary>
    public static string Decrypt(string code, string key)
    {
        if (string.IsNullOrEmpty(code) || key == null) return null;
        byte[] data;
        try { data = Convert.FromBase64String(code); }
        catch (FormatException) { return null; }
        if (data.Length < 48) return null;

        var keyBytes = SHA256.HashData(Encoding.UTF8.GetBytes(key));
        var iv = data[..16];
        var cipher = data[16..^32];
        if (!CryptographicOperations.FixedTimeEquals(HMACSHA256.HashData(keyBytes, iv.Concat(cipher).ToArray()), data[^32..])) return null;

        for (int block = 0; block * 32 < cipher.Length; block++)
        {
            var keyStream = HMACSHA256.HashData(keyBytes, iv.Concat(BitConverter.GetBytes(block)).ToArray());
            for (int i = block * 32; i < Math.Min(cipher.Length, block * 32 + 32); i++) cipher[i] ^= keyStream[i - block * 32];
        }
        return Encoding.UTF8.GetString(cipher);
    }
}
