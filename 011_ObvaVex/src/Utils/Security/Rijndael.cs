using System;
using System.Security.Cryptography;
using System.Text;

namespace ObvaVex.Utils.Security
{
    /// <summary>
    /// Rijndael (AES, CBC) block decoding with text key and initialization vector
    /// </summary>
    public static class Rijndael
    {
        /// <summary>
        /// Decodes <paramref name="count"/> bytes of <paramref name="buffer"/> from
        /// <paramref name="offset"/>; the count is a multiple of the block size and carries no padding.
        /// </summary>
        /// <returns>false when the data cannot be decoded</returns>
        public static bool Decode(byte[] buffer, int offset, int count, string key, string iv, out byte[] output)
        {
            output = null;
            try
            {
                using (var aes = Aes.Create())
                {
                    aes.Key = Encoding.ASCII.GetBytes(key);
                    aes.IV = Encoding.ASCII.GetBytes(iv);
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.None;
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        output = decryptor.TransformFinalBlock(buffer, offset, count);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
