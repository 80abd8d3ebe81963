/*
 * Decodes the Base64 text, takes its first block of bytes as the IV and decrypts the rest with the
 * fixed key. Aes.Create defaults apply, CBC with PKCS7 padding, and the plaintext is read back as
 * UTF-8.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace JALVINO.WMS.Common
{
    /// <summary>
    /// 解密 app_key 与 auth_token: Base64 of the AES IV followed by the ciphertext
    /// </summary>
    public static class SIConverter
    {
        /// <summary>
        /// 32 ASCII characters give a 32-byte key, so AES-256.
        /// </summary>
        internal static readonly byte[] Key = Encoding.ASCII.GetBytes("JALVINO.WMS.LabelPrint.AppKey.01");

        public static string Decrypt(string text)
        {
            byte[] data = Convert.FromBase64String(text);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                // BlockSize is in bits: 128 / 8 = 16 IV bytes. Input shorter than that makes
                // Array.Copy throw.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
                }
            }
        }
    }
}
