using System;
using System.Runtime.InteropServices;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Communication configuration parameters.
    /// </summary>
    public struct CommConfiguration
    {
        /// <summary>
        /// Device kernel version.
        /// </summary>
        public int TargetVersion;
        /// <summary>
        /// Maximum physical protocol frame size in bytes.
        /// </summary>
        public int TargetFrameSize;
        /// <summary>
        /// Maximum receive message size in bytes.
        /// </summary>
        public int TargetMaxReceiveMessageSize;
        /// <summary>
        /// Maximum send message size in bytes.
        /// </summary>
        public int TargetMaxSendMessageSize;

        /// <summary>
        /// Optional target extra data.
        /// </summary>
        public byte[] TargetExtraData;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="data">Array of data.</param>
        public CommConfiguration(byte[] data)
        {
            int offset = 0;

            // Reserved
            offset++;
            offset++;

            TargetVersion = BitConverter.ToUInt16(data, offset);
            offset += 2;
            TargetFrameSize = BitConverter.ToUInt16(data, offset);
            offset += 2;
            TargetMaxReceiveMessageSize = BitConverter.ToUInt16(data, offset);
            offset += 2;
            TargetMaxSendMessageSize = BitConverter.ToUInt16(data, offset);
            offset += 2;

            UInt16 extraSize = BitConverter.ToUInt16(data, offset);
            offset += 2;
            TargetExtraData = new byte[extraSize];

            // Ignorar extra data caso seja 0 ou caso não tenha tudo os dados que estão a ser prometidos.
            if (extraSize > 0 && data.Length >= offset + extraSize)
            {
                Buffer.BlockCopy(data, offset, TargetExtraData, 0, extraSize);
            }
        }

        /// <summary>
        /// Communication configuration size in bytes
        /// </summary>
        public const int CommConfigurationSize = 12;
    }
}
