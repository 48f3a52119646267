using System;
using System.Security.Cryptography;
using System.Text;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Cryptography utils: AES text encryption with a key derived from a password
    /// </summary>
    public static class CryptographyUtils
    {
        private const string PasswordChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>
        /// Generates a random password of the given length
        /// </summary>
        public static string GenerateRandomPassword(int length)
        {
            var result = new StringBuilder(length);
            for (int i = 0; i < length; i++)
                result.Append(PasswordChars[RandomNumberGenerator.GetInt32(PasswordChars.Length)]);
            return result.ToString();
        }

        /// <summary>
        /// Encrypts the text; the same text and password always give the same result
        /// </summary>
        /// <returns>The base64 cipher text</returns>
        public static string AesEncrypt(string text, string password)
        {
            using (var aes = CreateAes(password))
            using (var encryptor = aes.CreateEncryptor())
            {
                var plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>
        /// Decrypts a text made by <see cref="AesEncrypt"/>
        /// </summary>
        public static string AesDecrypt(string text, string password)
        {
            using (var aes = CreateAes(password))
            using (var decryptor = aes.CreateDecryptor())
            {
                var cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        private static Aes CreateAes(string password)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(password));
            var aes = Aes.Create();
            aes.Key = hash;
            aes.IV = MD5.HashData(hash);
            return aes;
        }
    }
}
