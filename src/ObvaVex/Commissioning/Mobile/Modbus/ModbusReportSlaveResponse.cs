using ObvaVex.Modbus.Message;
using System;
using System.Linq;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    /// <summary>
    /// The response to FC 17 (report slave id): [slave][17][byte count][data], the data read by <see cref="ModbusReportSlaveData"/>
    /// </summary>
    public class ModbusReportSlaveResponse : IModbusMessage
    {
        public byte SlaveAddress { get; set; }

        public byte FunctionCode { get; set; }

        public ushort TransactionId { get; set; }

        public byte ByteCount { get; private set; }

        public ModbusReportSlaveData Data { get; private set; }

        /// <summary>
        /// The slave id the device reports
        /// </summary>
        public uint SlaveIdentifier => Data.SlaveID;

        /// <summary>
        /// The device's 64-bit UUID in hexadecimal (16 digits) from the standard or PJ section; empty when there is none
        /// </summary>
        public string SerialNumber
        {
            get
            {
                ulong? uuid = Data.OptionalSections.OfType<StandardOptionalSection>().FirstOrDefault()?.UUIDPribero
                    ?? Data.OptionalSections.OfType<LegacyPJBootOptionalSection>().FirstOrDefault()?.UUIDPribero;
                return uuid.HasValue ? uuid.Value.ToString("X16") : string.Empty;
            }
        }

        public byte[] MessageFrame => new[] { SlaveAddress }.Concat(ProtocolDataUnit).ToArray();

        public byte[] ProtocolDataUnit => new[] { FunctionCode, ByteCount }.Concat(Data.NetworkBytes).ToArray();

        public void Initialize(byte[] frame)
        {
            if (frame == null || frame.Length < 3 || frame.Length < 3 + frame[2])
            {
                throw new FormatException("Wrong report slave id frame");
            }
            SlaveAddress = frame[0];
            FunctionCode = frame[1];
            ByteCount = frame[2];
            Data = new ModbusReportSlaveData(frame.Skip(3).Take(ByteCount).ToArray());
        }
    }
}
