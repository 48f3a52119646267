using ObvaVex.Compression;

namespace ObvaVex.Utils
{
    /// <summary>
    /// LZ4 block compression
    /// </summary>
    public static class LZ4Utils
    {
        /// <summary>
        /// Compresses the data as one LZ4 block
        /// </summary>
        public static byte[] Compress(byte[] data, CompressionLevel level)
        {
            return data.Compress(CompressionType.LZ4, level);
        }
    }
}
