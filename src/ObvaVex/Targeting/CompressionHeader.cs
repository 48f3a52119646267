using System;
using System.Collections.Generic;
using System.Linq;
using ObvaVex.Compression;
using ObvaVex.Utils;

namespace ObvaVex.Targeting
{
    public class CompressionHeader
    {
        public const int SIZE = 40;
        public const int COMPRESSION_HEADER_VERSION = 1;

        #region Constructors

        private CompressionHeader()
        {
            // Do nothing here... only used by parser
        }

        #endregion

        #region Enums

        // Must not change!
        public enum FileTypes
        {
            CommissioningInfo = 1,          // 0x01 - Commissioning file.
            Profiles = 2,                   // 0x02 - Parameters' profiles file.
            Descriptions = 4,               // 0x04 - Parameters' descriptions file.

            // Box 500 specific info
            ConfigurationBinary = 6,        // 0x06 - B500 configuration file.
            ConfigurationBinaryArray = 7,   // 0x07 - B500 set configuration files.
            ConfigurationText = 8,          // 0x08 - B530 device configuration file.
            ConfigurationTextArray = 9,     // 0x09 - B500 set of configuration files.

            // Other names of the types above
            Commissioning = CommissioningInfo,
            IECC_FILE = CommissioningInfo,              // Legacy commissioning file (.stc)
            IECC_ARCHIVE = Descriptions,                // Legacy descriptions archive (.tar)
            Configuration_V3 = ConfigurationBinary,
            ConfigurationSet_V3 = ConfigurationBinaryArray,
        }

        #endregion

        #region Fields

        public ushort Version;                  // 00..01   ushort      COMPRESSION_HEADER_VERSION 
        public Guid Guid;                       // 02..17   GUID        Guid to identify the compressed file, if any

        public uint SizePayload;                // 18..21   long        Uncompressed payload size 
        public uint CrcPayload;                 // 22..25   ulong       Crc32 of whole payload 

        public ushort CompressionType;          // 26..27   ushort      HeatmapCompress2.CompressionType.ZIP or HeatmapCompress2.CompressionType.NONE
        public ushort FileType;                 // 28..29   ushort      

        public uint CompressedSize;             // 30..33   long        Compressed size

        // BU25 does not allocate size for this field, but it is placed in flash in case Guid is set, and 
        // it is copied into a variable in host's flash file system
        public uint Spare;                      // 34..37   unsigned.   Not used. Reserved for future use. 
        public ushort Crc;                      // 38..39   ushort      CRC of the whole header, computed up to this point.
        #endregion

        #region Methods

        public static CompressionHeader Parse(byte[] data)
        {
            CompressionHeader ch = new CompressionHeader();
            
            int offset = 0;
            ch.Version = BitConverter.ToUInt16(data, offset);
            offset += 2;
            ch.Guid = new Guid(data.Slice(offset, 16));
            offset += 16;
            ch.SizePayload = BitConverter.ToUInt32(data, offset);
            offset += 4;
            ch.CrcPayload = BitConverter.ToUInt32(data, offset);
            offset += 4;
            ch.CompressionType = BitConverter.ToUInt16(data, offset);
            offset += 2;
            ch.FileType = BitConverter.ToUInt16(data, offset);
            offset += 2;
            ch.CompressedSize = BitConverter.ToUInt32(data, offset);
            offset += 4;
            ch.Spare = BitConverter.ToUInt32(data, offset);
            offset += 4;
            ch.Crc = BitConverter.ToUInt16(data, offset);
            offset += 2;

            Crc16 crcAlg = new Crc16();
            ushort crc = crcAlg.ComputeChecksum(data.Take(data.Length - 2).ToArray(), 0);

            if (ch.Crc != crc) return null;

            return ch;
        }

        public byte[] GetBytes()
        {
            List<byte> list = new List<byte>();

            list.AddRange(BitConverter.GetBytes(Version));
            list.AddRange(Guid.ToByteArray());
            list.AddRange(BitConverter.GetBytes(SizePayload));
            list.AddRange(BitConverter.GetBytes(CrcPayload));
            list.AddRange(BitConverter.GetBytes(CompressionType));
            list.AddRange(BitConverter.GetBytes(FileType));
            list.AddRange(BitConverter.GetBytes(CompressedSize));
            list.AddRange(BitConverter.GetBytes(Spare));
            list.AddRange(BitConverter.GetBytes(Crc));

            return list.ToArray();
        }

        public static byte[] Compress(byte[] data, CompressionType type, FileTypes fileType, CompressionLevel level = CompressionLevel.Optimal)
        {
            uint crc;
            return Compress(data, Guid.NewGuid(), type, fileType, out crc, level);
        }

        public static byte[] Compress(byte[] data, CompressionType type, FileTypes fileType, out uint crc32, CompressionLevel level = CompressionLevel.Optimal)
        {
            return Compress(data, Guid.NewGuid(), type, fileType, out crc32, level);
        }

        public static byte[] Compress(byte[] data, Guid guid, CompressionType type, FileTypes fileType, CompressionLevel level = CompressionLevel.Optimal)
        {
            uint crc;
            return Compress(data, guid, type, fileType, out crc, level);
        }

        public static byte[] Compress(byte[] data, Guid guid, CompressionType type, FileTypes fileType, out uint crc32, CompressionLevel level = CompressionLevel.Optimal)
        {
            byte[] dataCompressed = data.Compress(type, level);
            crc32 = data.GetCrc();

            Crc16 crcAlg = new Crc16();

            CompressionHeader info = new CompressionHeader()
            {
                CrcPayload = crc32,
                CompressionType = (ushort)type,
                CompressedSize = (uint)dataCompressed.Length,
                Guid = guid,
                FileType = (ushort)fileType,
                SizePayload = (uint)data.Length,
                Version = COMPRESSION_HEADER_VERSION,
                Spare = 0,
                Crc = 0
            };
            
            // Generate bytes without CRC
            byte[] infoBytes = info.GetBytes();

            // Generate CRC
            info.Crc = crcAlg.ComputeChecksum(infoBytes.Take(infoBytes.Length - 2).ToArray(), 0);

            // Regenerate bytes
            infoBytes = info.GetBytes();

            byte[] dataBlock = new byte[infoBytes.Length + dataCompressed.Length];

            Array.Copy(infoBytes, 0, dataBlock, 0, infoBytes.Length);
            Array.Copy(dataCompressed, 0, dataBlock, infoBytes.Length, dataCompressed.Length);

            return dataBlock;
        }

        public static byte[] Decompress(byte[] dataBlock)
        {
            uint crc32;
            return Decompress(dataBlock, out crc32);
        }

        public static byte[] Decompress(byte[] dataBlock, out uint crc32)
        {
            crc32 = 0;

            CompressionHeader header;
            byte[] data = Decompress(dataBlock, out header);

            if (header == null) return null;

            crc32 = header.CrcPayload;
            return data;
        }

        public static byte[] Decompress(byte[] dataBlock, out CompressionHeader header)
        {
            byte[] dataBlockHeader = dataBlock.Take(SIZE).ToArray();
            byte[] dataCompressed = dataBlock.Skip(SIZE).ToArray();

            header = Parse(dataBlockHeader);

            if (header == null) return null;

            byte[] data = dataCompressed.Decompress((CompressionType)(header.CompressionType), (int)(header.SizePayload));

            if (data == null) return null;

            uint crc32payload = data.GetCrc();

            if (header.CrcPayload != crc32payload) return null;

            return data;
        }

        #endregion
    }
}
