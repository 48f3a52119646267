using ObvaVex.Modbus.Message;
using System.IO;
using System.Linq;
namespace ObvaVex.Modbus.IO
{
    /// <summary>
    /// Modbus TCP framing: the MBAP header (transaction id, protocol 0, length of unit id and PDU, unit id), then the PDU
    /// </summary>
    public class ModbusIpTransport : ModbusTransport
    {
        private ushort transactionId;

        public ModbusIpTransport(IStreamResource streamResource) : base(streamResource)
        {
        }

        protected override void Write(IModbusMessage request)
        {
            request.TransactionId = ++transactionId;
            byte[] pdu = request.ProtocolDataUnit;
            byte[] header = { (byte)(transactionId >> 8), (byte)transactionId, 0, 0, (byte)((pdu.Length + 1) >> 8), (byte)(pdu.Length + 1), request.SlaveAddress };
            byte[] frame = header.Concat(pdu).ToArray();
            StreamResource.Write(frame, 0, frame.Length);
        }

        protected override byte[] ReadResponse(IModbusMessage request, IModbusMessage response)
        {
            byte[] header = ReadBytes(7);
            int length = (header[4] << 8) | header[5];
            if ((ushort)((header[0] << 8) | header[1]) != request.TransactionId || header[2] != 0 || header[3] != 0 || length < 2)
            {
                throw new IOException("Wrong MBAP header");
            }
            return new[] { header[6] }.Concat(ReadBytes(length - 1)).ToArray();
        }
    }
}
