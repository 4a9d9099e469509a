// Stands in for the product's server: reads the expiry codes the client encrypts.
using System.Security.Cryptography;
using System.Text;

namespace CALDAREN.ServerStub;

/// <summary>
/// AES-256-CBC with PKCS7 padding. The key is SHA-256 of the UTF-8 key setting, and the code is
/// Base64 of a random 16-byte IV followed by the ciphertext.
/// </summary>
public static class ExpiryCode
{
    /// <summary>Returns the plain text, or null when the code is not valid for this key.</summary>
    public static string Decrypt(string code, string key)
    {
        if (string.IsNullOrEmpty(code) || key == null) return null;
        try
        {
            var data = Convert.FromBase64String(code);
            if (data.Length < 32 || data.Length % 16 != 0) return null;
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            var plain = aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16), PaddingMode.PKCS7);
            return Encoding.UTF8.GetString(plain);
        }
        catch (Exception e) when (e is FormatException or CryptographicException)
        {
            return null;
        }
    }

    /// <summary>The client's side of the same scheme, kept here so tests can make codes.</summary>
    public static string Encrypt(string text, string key)
    {
        using var aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
        var iv = RandomNumberGenerator.GetBytes(16);
        var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv, PaddingMode.PKCS7);
        return Convert.ToBase64String(iv.Concat(cipher).ToArray());
    }
}
