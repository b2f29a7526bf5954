/*
 * Encrypt and Decrypt work as a pair. Both derive a 256-bit AES key as the SHA-256 of the key
 * text. Encrypt writes a fresh IV followed by the cipher text and Base64-encodes the result, and
 * Decrypt splits the first block-size bytes back off as the IV. Both sides use the default AES
 * mode and padding.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LauncherCoreLibrary.Services.Impls
{
    /// <summary>
    /// AES with a key derived from the key text; a random IV is kept in front of the cipher text,
    /// and the whole is Base64.
    /// </summary>
    public class EncriptionService : IEncriptionService
    {
        public string Encrypt(string text, string key)
        {
            using var aes = CreateAes(key);
            aes.GenerateIV();
            using var stream = new MemoryStream();
            stream.Write(aes.IV);
            // The CryptoStream must be disposed before ToArray so that the final padded block is
            // flushed into the memory stream.
            using (var crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                crypto.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(stream.ToArray());
        }

        public string Decrypt(string text, string key)
        {
            var data = Convert.FromBase64String(text);
            using var aes = CreateAes(key);
            var iv = new byte[aes.BlockSize / 8];
            // Input of 16 bytes or fewer holds only an IV and no cipher block, so it is rejected.
            if (data.Length <= iv.Length)
                throw new CryptographicException("The text is too short to decrypt.");
            Array.Copy(data, iv, iv.Length);
            aes.IV = iv;
            using var decryptor = aes.CreateDecryptor();
            var plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
            return Encoding.UTF8.GetString(plain);
        }

        private static Aes CreateAes(string key)
        {
            var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            return aes;
        }
    }
}
