/*
 * Decrypts a license blob with Rijndael.Decode, using a key derived from the CPU id and an IV
 * derived from the hardware id, and returns null when decoding reports failure.
 */
namespace ObvaVex.Licensing
{
    using static ObvaVex.Utils.Security;
    using System.Linq;

    internal class LicenseDecryptor
    {
        internal byte[] Decrypt(string cpuId, string hdId, byte[] encrypted)
        {
            // Drops the final 16-byte block and any partial block: 50 bytes give (3 - 1) * 16 =
            // 32.
            int count = (encrypted.Length / 16 - 1) * 16;

            var cpuKey = GetKey(cpuId, "PLACEHOLDER_KEY_PADDING_32_CHARS", 32);
            var hdKey = GetKey(hdId, "PLACEHOLDER_IV16", 16);

            if (!Rijndael.Decode(encrypted, 0, count, cpuKey, hdKey, out byte[] decrypted))
            {
                return null;
            }

            return decrypted;
        }

        /// <summary>
        /// An id longer than keySize is cut to its first keySize chars. Otherwise the id overwrites
        /// the start of initString, whose length then sets the key length.
        /// </summary>
        private string GetKey(string id, string initString, int keySize)
        {
            char[] key = new char[keySize];
            if (id.Length > keySize)
            {
                key = id.Take(System.Math.Min(keySize, id.Length)).ToArray();
            }
            else
            {
                key = initString.ToArray(); //real hardware id string
                id.CopyTo(0, key, 0, System.Math.Min(keySize, id.Length));
            }
            return new string(key);
        }
    }
}
