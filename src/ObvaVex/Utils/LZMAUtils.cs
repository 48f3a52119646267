using ObvaVex.Compression.LZMA;
using LzmaStream = SharpCompress.Compressors.LZMA.LzmaStream;
using System;
using System.IO;

namespace ObvaVex.Utils
{
    /// <summary>
    /// LZMA file utils
    /// </summary>
    public static class LZMAUtils
    {
        /// <summary>
        /// The .lzma file header: 5 bytes of coder properties, then the 8-byte uncompressed size (-1 when unknown)
        /// </summary>
        private const int LzmaPropertiesSize = 5;
        private const int LzmaHeaderSize = LzmaPropertiesSize + 8;

        /// <summary>
        /// Decompresses a .lzma file (LZMA alone format)
        /// </summary>
        /// <param name="inFile">Path of the .lzma file</param>
        /// <param name="outFile">Path of the decompressed file (overwritten)</param>
        /// <param name="progress">Receives the compressed and decompressed byte counts, or null</param>
        public static void Decompress(string inFile, string outFile, ICodeProgress progress)
        {
            using (var input = File.OpenRead(inFile))
            using (var output = File.Create(outFile))
            {
                var properties = new byte[LzmaPropertiesSize];
                var sizeBytes = new byte[8];
                if (input.Read(properties, 0, properties.Length) != properties.Length || input.Read(sizeBytes, 0, sizeBytes.Length) != sizeBytes.Length)
                {
                    throw new InvalidDataException("invalid *.lzma header");
                }

                long outSize = BitConverter.ToInt64(sizeBytes, 0);
                using (var lzma = LzmaStream.Create(properties, input, input.Length - LzmaHeaderSize, outSize, true))
                {
                    var buffer = new byte[81920];
                    int read;
                    while ((read = lzma.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        progress?.SetProgress(input.Position, output.Position);
                    }
                }

                if (outSize >= 0 && output.Length != outSize)
                {
                    throw new InvalidDataException("truncated *.lzma file");
                }
            }
        }
    }
}
