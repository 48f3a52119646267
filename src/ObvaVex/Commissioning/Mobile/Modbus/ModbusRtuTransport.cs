using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Communication;
using ObvaVex.Modbus.Message;
using System;
using System.IO;
using System.Linq;
namespace ObvaVex.Modbus.IO
{
    /// <summary>
    /// Modbus RTU framing: slave address, PDU, CRC-16 (low byte first). The response length comes from its function code,
    /// or for a bootloader frame from the response expected
    /// </summary>
    public class ModbusRtuTransport : ModbusTransport
    {
        public ModbusRtuTransport(IStreamResource streamResource) : base(streamResource)
        {
        }

        protected override void Write(IModbusMessage request)
        {
            byte[] frame = request.MessageFrame;
            frame = frame.Concat(BitConverter.GetBytes(CommUtils.Crc16Modbus.Crc16(frame.Length, frame))).ToArray();
            StreamResource.Write(frame, 0, frame.Length);
        }

        protected override byte[] ReadResponse(IModbusMessage request, IModbusMessage response)
        {
            byte[] frame = ReadBytes(3);
            int count = FrameLength(frame, response);
            if (count < 0)
            {
                // [slave][function code][command][byte count][data]
                frame = frame.Concat(ReadBytes(1)).ToArray();
                count = 4 + frame[3];
            }
            frame = frame.Concat(ReadBytes(count - frame.Length + 2)).ToArray();
            int length = frame.Length - 2;
            if (BitConverter.ToUInt16(frame, length) != CommUtils.Crc16Modbus.Crc16(length, frame))
            {
                throw new IOException("Wrong CRC");
            }
            return frame.Take(length).ToArray();
        }

        /// <summary>
        /// Bytes of the frame without CRC, from its first three bytes; -1 when the byte after the command gives it
        /// </summary>
        private static int FrameLength(byte[] head, IModbusMessage response)
        {
            if ((head[1] & 0x80) != 0)
            {
                return 3;
            }
            switch (head[1])
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 17:
                case 20:
                case 105:
                    return 3 + head[2];
                case 5:
                case 6:
                case 15:
                case 16:
                    return 6;
            }
            if (response is BootLoaderMessage bootLoaderMessage)
            {
                return bootLoaderMessage.ResponseLength > 0 ? 1 + bootLoaderMessage.ResponseLength : -1;
            }
            throw new IOException($"Unknown response length for function code {head[1]}");
        }
    }
}
