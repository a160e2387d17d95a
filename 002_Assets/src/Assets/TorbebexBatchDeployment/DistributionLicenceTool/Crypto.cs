/*
 * Encrypts and decrypts strings with AES, using the .NET defaults of CBC mode and PKCS7 padding.
 * Encrypt puts a freshly generated IV in front of the ciphertext in one buffer. Decrypt splits
 * that buffer again at one block, so the two methods only work as a pair and with the same key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Torbebex.Falcon.RUNTIME
{
    /// <summary>
    /// AES with a key of 32 characters: the text comes out as Base64, the random IV first.
    /// </summary>
    public static class Crypto
    {
        public static string Encrypt(string plainText, string key)
        {
            using (Aes aes = Aes.Create())
            {
                // The key's UTF-8 bytes must number 16, 24 or 32, or the setter throws.
                aes.Key = Encoding.UTF8.GetBytes(key);
                using (MemoryStream output = new MemoryStream())
                {
                    // Written before the CryptoStream opens, so the IV sits unencrypted in the
                    // first bytes.
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(bytes, 0, bytes.Length);
                    }
                    // Read after the CryptoStream's disposal has written the final padded block;
                    // MemoryStream.ToArray still works on a closed stream.
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public static string Decrypt(string cipherText, string key)
        {
            byte[] bytes = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                // BlockSize is 128 bits, so the IV is the first 16 bytes.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(bytes, iv, iv.Length);
                aes.IV = iv;
                // Only the bytes after the IV are decrypted.
                using (MemoryStream input = new MemoryStream(bytes, iv.Length, bytes.Length - iv.Length))
                using (CryptoStream crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
