using System;
using System.Security.Cryptography;
using System.Text;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Security utils: block ciphers, RSA and random passwords
    /// </summary>
    public static class Security
    {
        /// <summary>
        /// Generates a random password of the given length in bytes
        /// </summary>
        public static byte[] GenerateRandomPassword(int length)
        {
            return RandomNumberGenerator.GetBytes(length);
        }

        /// <summary>
        /// Rijndael (AES, CBC) decoding with text key and initialization vector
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
                        aes.Padding = PaddingMode.None;
                        using (var decryptor = aes.CreateDecryptor(Encoding.ASCII.GetBytes(key), Encoding.ASCII.GetBytes(iv)))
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

        /// <summary>
        /// AES-128 on 16-byte blocks, zero padded, with the password as key
        /// </summary>
        public static class AES
        {
            public static bool Encode(byte[] input, int startIndex, int length, string password, out byte[] encrypted)
            {
                return Encode(input, startIndex, length, Encoding.ASCII.GetBytes(password), out encrypted);
            }

            public static bool Encode(byte[] input, int startIndex, int length, byte[] password, out byte[] encrypted)
            {
                return Transform(true, input, startIndex, length, password, out encrypted);
            }

            public static bool Decode(byte[] input, int startIndex, int length, string password, out byte[] decrypted)
            {
                return Decode(input, startIndex, length, Encoding.ASCII.GetBytes(password), out decrypted);
            }

            public static bool Decode(byte[] input, int startIndex, int length, byte[] password, out byte[] decrypted)
            {
                return Transform(false, input, startIndex, length, password, out decrypted);
            }

            private static bool Transform(bool encode, byte[] input, int startIndex, int length, byte[] password, out byte[] output)
            {
                output = new byte[0];
                try
                {
                    using (var aes = Aes.Create())
                    {
                        aes.Key = password;
                        output = encode
                            ? aes.EncryptEcb(new ReadOnlySpan<byte>(input, startIndex, length), PaddingMode.Zeros)
                            : aes.DecryptEcb(new ReadOnlySpan<byte>(input, startIndex, length), PaddingMode.Zeros);
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// RSA encoding and decoding with given key parameters
        /// </summary>
        public class RSA
        {
            private readonly int keySizeInBits;

            public RSA()
                : this(2048)
            {
            }

            public RSA(int keySizeInBits)
            {
                this.keySizeInBits = keySizeInBits;
            }

            public bool Encode(byte[] data, RSAParameters rsaKeyInfo, bool doOAEPPadding, out byte[] encoded)
            {
                return Transform(true, data, rsaKeyInfo, doOAEPPadding, out encoded);
            }

            public bool Decrypt(byte[] data, RSAParameters rsaKeyInfo, bool doOAEPPadding, out byte[] decoded)
            {
                return Transform(false, data, rsaKeyInfo, doOAEPPadding, out decoded);
            }

            private bool Transform(bool encode, byte[] data, RSAParameters rsaKeyInfo, bool doOAEPPadding, out byte[] output)
            {
                output = null;
                try
                {
                    using (var rsa = System.Security.Cryptography.RSA.Create(keySizeInBits))
                    {
                        rsa.ImportParameters(rsaKeyInfo);
                        var padding = doOAEPPadding ? RSAEncryptionPadding.OaepSHA1 : RSAEncryptionPadding.Pkcs1;
                        output = encode ? rsa.Encrypt(data, padding) : rsa.Decrypt(data, padding);
                    }
                    return true;
                }
                catch (CryptographicException)
                {
                    return false;
                }
            }
        }
    }
}
