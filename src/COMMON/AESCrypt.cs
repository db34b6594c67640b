using System;
using System.Security.Cryptography;
using System.Text;

namespace COMMON
{
    /// <summary>
    /// AES-CBC with PKCS7 padding, ciphertext as Base64 text. The key and vector are the callers':
    /// text (or Base64 when keyIsBase64), fitted with zero bytes or cut to the nearest AES key size
    /// (16, 24 or 32 bytes) and to the 16-byte block.
    /// </summary>
    public static class AESCrypt
    {
        public static string encryptAES(string text, string key, string vector, bool keyIsBase64)
        {
            using (Aes aes = Create(key, vector, keyIsBase64))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text ?? "");
                return Convert.ToBase64String(aes.EncryptCbc(plain, aes.IV, PaddingMode.PKCS7));
            }
        }

        /// <summary>
        /// Throws FormatException for text that is not Base64 and CryptographicException for text
        /// that was not made with this key.
        /// </summary>
        public static string decryptAES(string text, string key, string vector, bool keyIsBase64)
        {
            using (Aes aes = Create(key, vector, keyIsBase64))
            {
                byte[] cipher = Convert.FromBase64String(text ?? "");
                return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, aes.IV, PaddingMode.PKCS7));
            }
        }

        private static Aes Create(string key, string vector, bool keyIsBase64)
        {
            byte[] keyBytes = Bytes(key, keyIsBase64);
            int keySize = keyBytes.Length <= 16 ? 16 : keyBytes.Length <= 24 ? 24 : 32;
            Aes aes = Aes.Create();
            aes.Key = Fit(keyBytes, keySize);
            aes.IV = Fit(Bytes(vector, keyIsBase64), 16);
            return aes;
        }

        private static byte[] Bytes(string text, bool isBase64)
        {
            return isBase64 ? Convert.FromBase64String(text ?? "") : Encoding.UTF8.GetBytes(text ?? "");
        }

        private static byte[] Fit(byte[] bytes, int size)
        {
            byte[] result = new byte[size];
            Array.Copy(bytes, result, Math.Min(bytes.Length, size));
            return result;
        }
    }
}
