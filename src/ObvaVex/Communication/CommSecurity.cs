/*
 * Wraps password hashing and symmetric and asymmetric ciphers behind Err result codes. Every
 * symmetric entry point that takes a string password first runs it through GetPasswordHash, which
 * turns it into a fixed 16-character key; the byte[] AES Decode overload skips that step. Speck
 * expands the 16 key bytes into 32 round keys and enciphers the buffer in 16-byte blocks. AES and
 * RSA pass the work to Utils.Security and map its bool results to Err codes. GetPassepartout
 * derives a numeric string from the CPU id and the current date.
 */
using ObvaVex.Services;
using ObvaVex.Utils;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Security utility methods
    /// </summary>
    public static class CommSecurity
    {
        /// <summary>
        /// Password lenth (in chars and bytes)
        /// </summary>
        public const int PasswordLenght = 16;

        /// <summary>
        /// The result depends on the CPU id and today's date, so it changes every day and differs
        /// between machines.
        /// </summary>
        public static string GetPassepartout()
        {
            string id = IoC.Instance.Resolve<IHardwareIdService>().CpuID();
            // Reads the last eight characters of the CPU id as a hex number; ids shorter than
            // eight characters use a fixed fallback. Non-hex characters make int.Parse throw.
            int num = (id.Length >= 8 ? int.Parse(id.Substring(id.Length - 8, 8), System.Globalization.NumberStyles.AllowHexSpecifier) : 12345678);
            long num2 = ((long)(DateTime.Now.Year + DateTime.Now.Month) + (int)DateTime.Now.DayOfWeek + num) * (DateTime.Now.Day * DateTime.Now.DayOfYear);
            return num2.ToString();
        }

        /// <summary>
        /// Replaces the password in place with a 16-character key derived from its SHA-1 hash; on
        /// any error the password is left unchanged.
        /// </summary>
        public static Err GetPasswordHash(ref string password)
        {
            if (string.IsNullOrEmpty(password))
                return Err.Security_EmptyPassword;

            if (password.Length > PasswordLenght)
                return Err.Security_PasswordTooLong;

            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
            // ASCII encoding turns non-ASCII characters into '?', and decoding turns hash bytes
            // above 127 into '?', so the key holds only ASCII characters.
            byte[] bytes = ASCIIEncoding.ASCII.GetBytes(password);
            byte[] hash = sha1.ComputeHash(bytes);
            string str = ASCIIEncoding.ASCII.GetString(hash);
            StringBuilder sb = new StringBuilder();

            // The 20-byte hash gives 20 characters, so one append already reaches 16; the next
            // line keeps the first 16.
            while (sb.Length < PasswordLenght)
                sb.Append(str);

            password = sb.ToString().Substring(0, PasswordLenght);
            return Err.Ok;
        }

        /// <summary>
        /// Generates a new random password with the desired lenght
        /// </summary>
        public static byte[] GenerateRandomPassword(int passwordLength)
        {
            return Utils.Security.GenerateRandomPassword(passwordLength);
        }

        /// <summary>
        /// Secure Protocol 128 (SPECK)
        /// </summary>
        public static class Speck
        {
            /// <summary>
            /// Key schedule: k[0] is y, and each of the 31 following rounds applies the round
            /// function to x and y with the round counter as the key, storing each new y.
            /// </summary>
            static ulong[] InitSpeck(ulong x, ulong y)
            {
                ulong[] k = new ulong[32];

                k[0] = y;
                for (ulong i = 0; i < 32 - 1; i++)
                {
                    x = (x >> 8) | (x << 56);
                    x = x + y;
                    x = x ^ i;
                    y = (y << 3) | (y >> 61);
                    y = y ^ x;
                    k[i + 1] = y;
                }

                return k;
            }

            /// <summary>
            /// Applies 32 rounds to one 128-bit block held as two 64-bit words, rotating x right by
            /// 8 and y left by 3 in each round.
            /// </summary>
            static void SpeckEncrypt(ulong[] k, ref ulong x, ref ulong y)
            {
                for (int i = 0; i < 32; i++)
                {
                    x = (x >> 8) | (x << 56);
                    x = x + y;
                    x = x ^ Convert.ToUInt64(k[i]);
                    y = (y << 3) | (y >> 61);
                    y = y ^ x;
                }
            }

            /// <summary>
            /// Undoes SpeckEncrypt by reversing each step in reverse order, using the round keys
            /// from k[31] down to k[0].
            /// </summary>
            static void SpeckDecrypt(ulong[] k, ref ulong x, ref ulong y)
            {
                for (int i = 0; i < 32; i++)
                {
                    y = y ^ x;
                    y = (y >> 3) | (y << 61);
                    x = x ^ k[32 - 1 - i];
                    x = x - y;
                    x = (x << 8) | (x >> 56);
                }
            }

            public static Err Encode(byte[] input, int startIndex, int length, string password, out byte[] encrypted)
            {
                // Rounds length up to a multiple of 16, e.g. 20 becomes 32 and 32 stays 32.
                int len = ((length % PasswordLenght) == 0) ? length : ((length / PasswordLenght) + 1) * PasswordLenght;
                // Pads the local copy with zero bytes so the last block can be read whole; the
                // caller's array is not changed.
                Array.Resize(ref input, len);
                encrypted = new byte[len];
                Err err = GetPasswordHash(ref password);
                if (err != Err.Ok)
                    return err;
                byte[] key = ASCIIEncoding.ASCII.GetBytes(password);
                // The first eight key bytes become x and the next eight become y, read in the
                // platform's byte order.
                ulong[] expandKey = InitSpeck(BitConverter.ToUInt64(key.Slice(0, 8), 0), BitConverter.ToUInt64(key.Slice(8, 8), 0));

                // Each block is written at the same offset it was read from, so output bytes
                // before startIndex stay zero.
                for (int i = startIndex; i < len; i += PasswordLenght)
                {
                    ulong x = BitConverter.ToUInt64(input, i);
                    ulong y = BitConverter.ToUInt64(input, 8 + i);
                    SpeckEncrypt(expandKey, ref x, ref y);
                    Array.Copy(BitConverter.GetBytes(x).Append(BitConverter.GetBytes(y)), 0, encrypted, i, PasswordLenght);
                }

                return Err.Ok;
            }

            public static Err Decode(byte[] input, int startIndex, int length, string password, out byte[] decrypted)
            {
                decrypted = new byte[length];
                Err err = GetPasswordHash(ref password);
                if (err != Err.Ok)
                    return err;
                byte[] key = ASCIIEncoding.ASCII.GetBytes(password);
                ulong[] expandKey = InitSpeck(BitConverter.ToUInt64(key.Slice(0, 8), 0), BitConverter.ToUInt64(key.Slice(8, 8), 0));

                // Reads 16 bytes per step, so length must cover whole blocks.
                for (int i = startIndex; i < length; i += PasswordLenght)
                {
                    ulong x = BitConverter.ToUInt64(input, i);
                    ulong y = BitConverter.ToUInt64(input, 8 + i);
                    SpeckDecrypt(expandKey, ref x, ref y);
                    Array.Copy(BitConverter.GetBytes(x).Append(BitConverter.GetBytes(y)), 0, decrypted, i, PasswordLenght);
                }

                return Err.Ok;
            }
        }

        public static class AES
        {
            /// <summary>
            /// The out array is set to empty first so it is assigned even when hashing fails.
            /// </summary>
            public static Err Encode(byte[] input, int startIndex, int length, string password, out byte[] encrypted)
            {
                encrypted = new byte[0];
                Err err = GetPasswordHash(ref password);
                if (err != Err.Ok)
                    return err;

                if (Utils.Security.AES.Encode(input, startIndex, length, password, out encrypted))
                    return Err.Ok;
                else return Err.Security_EncodeFailed;
            }

            public static Err Decode(byte[] input, int startIndex, int length, string password, out byte[] decrypted)
            {
                decrypted = new byte[0];
                Err err = GetPasswordHash(ref password);
                if (err != Err.Ok)
                    return err;

                if (Utils.Security.AES.Decode(input, startIndex, length, password, out decrypted))
                    return Err.Ok;
                else return Err.Security_DecodeFailed;
            }

            /// <summary>
            /// Uses the given bytes directly as the key, without GetPasswordHash.
            /// </summary>
            public static Err Decode(byte[] input, int startIndex, int length, byte[] password, out byte[] decrypted)
            {
                decrypted = new byte[0];
                if (Utils.Security.AES.Decode(input, startIndex, length, password, out decrypted))
                    return Err.Ok;
                else return Err.Security_DecodeFailed;
            }
        }

        /// <summary>
        /// Adds Err-returning wrappers over the base class's bool-returning Encode and Decrypt.
        /// </summary>
        public class RSA : Utils.Security.RSA
        {
            public RSA()
                : base()
            {
            }

            public RSA(int keySizeInBits)
                : base(keySizeInBits)
            {
            }

            public Err EncodeEx(byte[] data, RSAParameters RSAKeyInfo, bool doOAEPPadding, out byte[] encoded)
            {
                if (Encode(data, RSAKeyInfo, doOAEPPadding, out encoded))
                    return Err.Ok;
                else return Err.Security_EncodeFailed;
            }

            public Err DecryptEx(byte[] data, RSAParameters RSAKeyInfo, bool doOAEPPadding, out byte[] decoded)
            {
                if (Decrypt(data, RSAKeyInfo, doOAEPPadding, out decoded))
                    return Err.Ok;
                else return Err.Security_DecodeFailed;
            }
        }
    }
}
