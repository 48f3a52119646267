using System;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;
using K4os.Compression.LZ4;
using ObvaVex.Compression;
using SharpCompress.Compressors.LZMA;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Compression extensions of byte arrays
    /// </summary>
    public static class CompressionExtensions
    {
        private const int LzmaPropertiesSize = 5;
        private const int LzmaHeaderSize = LzmaPropertiesSize + 8;

        /// <summary>
        /// Compresses the bytes
        /// </summary>
        /// <param name="data">Bytes to compress</param>
        /// <param name="type">Compression method: <see cref="CompressionType.None"/> gives the bytes as they are,
        /// <see cref="CompressionType.LZ4"/> a raw LZ4 block, <see cref="CompressionType.LZMA"/> an LZMA stream
        /// with the 13-byte header of the .lzma format (properties and uncompressed size)</param>
        /// <param name="level">Compression level</param>
        /// <returns>The compressed bytes</returns>
        public static byte[] Compress(this byte[] data, CompressionType type, CompressionLevel level)
        {
            switch (type)
            {
                case CompressionType.None:
                    return data;

                case CompressionType.BZip2:
                    using (var output = new MemoryStream())
                    {
                        // Block size of 100 kB units, 1 to 9
                        using (var stream = new BZip2OutputStream(output, 1 + 2 * (int)level))
                        {
                            stream.Write(data, 0, data.Length);
                        }
                        return output.ToArray();
                    }

                case CompressionType.LZ4:
                    var target = new byte[LZ4Codec.MaximumOutputSize(data.Length)];
                    int length = LZ4Codec.Encode(data, 0, data.Length, target, 0, target.Length, GetLZ4Level(level));
                    return target.Slice(0, length);

                case CompressionType.LZMA:
                    using (var output = new MemoryStream())
                    {
                        // Dictionary of 64 kB to 1 MB
                        var properties = new LzmaEncoderProperties(false, 1 << (16 + (int)level));
                        output.Position = LzmaHeaderSize;
                        byte[] coderProperties;
                        using (var stream = LzmaStream.Create(properties, false, output))
                        {
                            stream.Write(data, 0, data.Length);
                            coderProperties = stream.Properties;
                        }
                        var result = output.ToArray();
                        Buffer.BlockCopy(coderProperties, 0, result, 0, LzmaPropertiesSize);
                        Buffer.BlockCopy(BitConverter.GetBytes((long)data.Length), 0, result, LzmaPropertiesSize, 8);
                        return result;
                    }

                default:
                    throw new NotSupportedException(type.ToString());
            }
        }

        /// <summary>
        /// Decompresses the bytes given by <see cref="Compress"/>
        /// </summary>
        /// <param name="data">Compressed bytes</param>
        /// <param name="type">Compression method</param>
        /// <param name="size">Size of the uncompressed bytes</param>
        /// <returns>The <paramref name="size"/> uncompressed bytes; otherwise, <c>null</c> when the bytes cannot be decompressed</returns>
        public static byte[] Decompress(this byte[] data, CompressionType type, int size)
        {
            try
            {
                var result = new byte[size];
                int length;

                switch (type)
                {
                    case CompressionType.None:
                        length = Math.Min(size, data.Length);
                        Buffer.BlockCopy(data, 0, result, 0, length);
                        break;

                    case CompressionType.BZip2:
                        using (var stream = new BZip2InputStream(new MemoryStream(data)))
                        {
                            length = ReadAll(stream, result);
                        }
                        break;

                    case CompressionType.LZ4:
                        length = LZ4Codec.Decode(data, 0, data.Length, result, 0, size);
                        break;

                    case CompressionType.LZMA:
                        var input = new MemoryStream(data, LzmaHeaderSize, data.Length - LzmaHeaderSize);
                        using (var stream = LzmaStream.Create(data.Slice(0, LzmaPropertiesSize), input, input.Length, size, false))
                        {
                            length = ReadAll(stream, result);
                        }
                        break;

                    default:
                        return null;
                }

                return length == size ? result : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static int ReadAll(Stream stream, byte[] buffer)
        {
            int total = 0;
            int read;
            while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
            {
                total += read;
            }
            return total;
        }

        private static LZ4Level GetLZ4Level(CompressionLevel level)
        {
            switch (level)
            {
                case CompressionLevel.Lowest: return LZ4Level.L00_FAST;
                case CompressionLevel.Low: return LZ4Level.L03_HC;
                case CompressionLevel.Normal: return LZ4Level.L06_HC;
                case CompressionLevel.High: return LZ4Level.L09_HC;
                default: return LZ4Level.L12_MAX;
            }
        }
    }
}
