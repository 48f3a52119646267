using System;
using System.Collections.Generic;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Binary information used to identify generated code and compiled
    /// 48 bytes of ids
    /// 8 bytes of crcs
    /// 8 bytes of reserved
    /// </summary>
    public class BinaryAppInfo
    {
        private const int GuidSize = 16;

        /// <summary>
        /// Project guid
        /// </summary>
        public Guid ProjectId;

        /// <summary>
        /// Unique id for each workspace save
        /// </summary>
        public Guid GenerationId;

        /// <summary>
        /// Unique id for each compilation
        /// </summary>
        public Guid CompilationId;

        /// <summary>
        /// Binary crc
        /// </summary>
        public uint BinaryCrc;

        /// <summary>
        /// CRC for the sources that the app was compiled with
        /// </summary>
        public uint SourcesCrc;

        /// <summary>
        /// Reserved bytes for future use
        /// </summary>
        public uint Reserved1;
        /// <summary>
        /// Reserved bytes for future use
        /// </summary>
        public uint Reserved2;

        /// <summary>
        /// Ctor
        /// </summary>
        public BinaryAppInfo()
        {

        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="data"></param>
        public BinaryAppInfo(byte[] data)
        {
            var offset = 0;
            var block = new byte[GuidSize];
            Buffer.BlockCopy(data, offset, block, 0, GuidSize);
            ProjectId = new Guid(block);
            offset += GuidSize;
            Buffer.BlockCopy(data, offset, block, 0, GuidSize);
            GenerationId = new Guid(block);
            offset += GuidSize;
            Buffer.BlockCopy(data, offset, block, 0, GuidSize);
            CompilationId = new Guid(block);
            offset += GuidSize;
            BinaryCrc = BitConverter.ToUInt32(data, offset);
            offset += 4;
            SourcesCrc = BitConverter.ToUInt32(data, offset);
            offset += 4;
            Reserved1 = BitConverter.ToUInt32(data, offset);
            offset += 4;
            Reserved2 = BitConverter.ToUInt32(data, offset);
            offset += 4;
        }

        /// <summary>
        /// Serializes this structure
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytes()
        {
            var list = new List<byte>();

            list.AddRange(ProjectId.ToByteArray());
            list.AddRange(GenerationId.ToByteArray());
            list.AddRange(CompilationId.ToByteArray());
            list.AddRange(BitConverter.GetBytes(BinaryCrc));
            list.AddRange(BitConverter.GetBytes(SourcesCrc));
            list.AddRange(BitConverter.GetBytes(Reserved1));
            list.AddRange(BitConverter.GetBytes(Reserved2));

            return list.ToArray();
        }
    }
}
