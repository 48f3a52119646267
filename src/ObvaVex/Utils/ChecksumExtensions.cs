using ICSharpCode.SharpZipLib.Checksum;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Checksum extensions of byte arrays
    /// </summary>
    public static class ChecksumExtensions
    {
        /// <summary>
        /// Computes the CRC-32 (the one of ZIP files) of the bytes
        /// </summary>
        public static uint GetCrc(this byte[] data)
        {
            var crc = new Crc32();
            crc.Update(data);
            return (uint)crc.Value;
        }
    }
}
