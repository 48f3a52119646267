using ObvaVex.Modbus.Message;
using System;
using System.Linq;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    /// <summary>
    /// The response to FC 20 (read file record): [slave][20][byte count], then per sub-request [length][reference type 6][data]
    /// </summary>
    public class ModbusReadFileResponse : ModbusMessage
    {
        /// <summary>
        /// The record data of the first sub-response
        /// </summary>
        public byte[] FirstSubResponseData { get; private set; }

        public override void Initialize(byte[] frame)
        {
            // The first sub-response length counts its reference type byte
            if (frame == null || frame.Length < 5 || frame[2] != frame.Length - 3 || frame[3] < 1 || frame[3] > frame[2] - 1 || frame[4] != 6)
            {
                throw new FormatException("Wrong read file record frame");
            }
            MessageFrame = frame;
            FirstSubResponseData = frame.Skip(5).Take(frame[3] - 1).ToArray();
        }
    }
}
