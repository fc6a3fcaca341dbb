/*
 * Turns save text into Base64 of a fresh random IV followed by AES-CBC cipher text, and turns that
 * back into text, so the same text encrypts differently each time. Both directions use one key,
 * made once by hashing a fixed string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Utils
{
    /// <summary>
    /// Encrypts the save text with AES; the file holds Base64 of a random IV followed by the
    /// cipher text.
    /// </summary>
    public static class AES
    {
        /// <summary>
        /// SHA-256 gives 32 bytes, so this is an AES-256 key.
        /// </summary>
        private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("xiuxian-menpai-save"));

        public static string Encrypt(string text)
        {
            using Aes aes = Aes.Create();
            aes.Key = key;
            byte[] plain = Encoding.UTF8.GetBytes(text);
            byte[] cipher = aes.EncryptCbc(plain, aes.IV);
            byte[] data = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(data, 0);
            cipher.CopyTo(data, aes.IV.Length);
            return Convert.ToBase64String(data);
        }

        public static string Decrypt(string text)
        {
            byte[] data = Convert.FromBase64String(text.Trim());
            using Aes aes = Aes.Create();
            aes.Key = key;
            // AES blocks and the IV that Aes.Create makes are both 16 bytes, so the first 16 bytes
            // are the IV; shorter or altered data throws here or in DecryptCbc.
            byte[] iv = data[..16];
            byte[] plain = aes.DecryptCbc(data[16..], iv);
            return Encoding.UTF8.GetString(plain);
        }
    }
}
