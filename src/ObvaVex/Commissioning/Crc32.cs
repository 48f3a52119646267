using System;
using System.Text;

namespace ObvaVex.Commissioning
{
    /// <summary>CRC-32 (the one of ZIP files) computed over several blocks of data</summary>
    public class Crc32
    {
        private readonly ICSharpCode.SharpZipLib.Checksum.Crc32 crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();

        /// <summary>Current CRC value of the data added so far</summary>
        public uint Value
        {
            get { return (uint)crc.Value; }
        }

        /// <summary>Adds the bytes to the CRC</summary>
        /// <param name="data">Data bytes</param>
        public void Update(byte[] data)
        {
            crc.Update(data);
        }

        /// <summary>Adds the four bytes of the value (little endian) to the CRC</summary>
        /// <param name="value">Value, usually the CRC of other data</param>
        public void Update(uint value)
        {
            crc.Update(BitConverter.GetBytes(value));
        }

        /// <summary>Adds the UTF-8 bytes of the text to the CRC</summary>
        /// <param name="text">Text; null adds nothing</param>
        public void Update(string text)
        {
            crc.Update(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        /// <summary>Computes the CRC of the bytes</summary>
        /// <param name="data">Data bytes</param>
        public static uint GetCrc(byte[] data)
        {
            return ObvaVex.Utils.ChecksumExtensions.GetCrc(data);
        }
    }
}
