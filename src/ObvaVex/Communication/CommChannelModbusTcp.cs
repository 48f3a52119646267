using ObvaVex;
using ObvaVex.Utils;
using System;
using System.Text;

namespace ObvaVex.Communication
{
    internal class CommChannelModbusTcp : CommChannelModbus
    {
        // @@ NOTA: Para o modbus TCP não é necessário protocolo de sistema para gestão das frames
        //          Passa a ser utilizado o campo "Transaction Id" do protocolo TCP
        //          Por esta razão, foram desativados os campos para "bloquear" os 2 campos reservados ID e Frame Type

        // Size of "Transaction ID" field
        private const int TRANSACTION_ID_SIZE   = 2;
        // Size of "Length" field
        private const int LENGTH_SIZE           = 2;

        // Offset of "Transaction ID" field
        private const int TRANSACTION_ID_OFFSET = 0;
        // Offset of "Length" field
        private const int LENGTH_OFFSET = 4;
        // Header Size (+MODBUS frame header)
        private const int MBAP_SIZE             = LENGTH_OFFSET + LENGTH_SIZE;

        protected override ushort GetPayloadSize(byte[] data)
        {
            // "Length - It is the number of bytes of the following fields included Unit identifier and data field."
            // "@NOTE@  Apenas 4 bytes (e não 6 [ID, PROTOCOL, SIZE]) porque está a contar com o pedido de 2 bytes (ID e TYPE) que não são necessários para o TCP"
            return (ushort)(BigEndianBytesConverter.ToUInt16(data, LENGTH_OFFSET) - MODBUS_HEADER_SIZE);
        }

        private UInt16 transactionID;

        internal CommChannelModbusTcp(ICommChannel channel)
        : base(channel)
        {
            specs.HeaderSize = MBAP_SIZE + MODBUS_HEADER_SIZE;
            specs.FooterSize = 0;
        }

        protected override byte[] Box(byte sequenceId, FrameType frameType, byte[] payload)
        {
            byte[] buffer = base.Box(sequenceId, frameType, payload);

            byte[] newBuffer = new byte[buffer.Length - FOOTER_CRC_SIZE + MBAP_SIZE];

            Buffer.BlockCopy(BitConverter.GetBytes(transactionID), 0, newBuffer, TRANSACTION_ID_OFFSET, TRANSACTION_ID_SIZE);
            Buffer.BlockCopy(BigEndianBytesConverter.GetBytes((ushort)(buffer.Length - FOOTER_CRC_SIZE)), 0, newBuffer, LENGTH_OFFSET, LENGTH_SIZE);

            Buffer.BlockCopy(buffer, 0, newBuffer, MBAP_SIZE, buffer.Length - FOOTER_CRC_SIZE);

            transactionID++;

            return newBuffer;
        }

        protected override byte[] UnBox(byte[] frame, out byte sequenceId, out FrameType frameType)
        {
            sequenceId = 0;
            frameType = FrameType.Busy;

            if (frame == null || frame.Length < MBAP_SIZE)
            {
                return null;
            }

            UInt16 transactionID = BitConverter.ToUInt16(frame, TRANSACTION_ID_OFFSET);
            int messageLength = BigEndianBytesConverter.ToUInt16(frame, LENGTH_OFFSET);

            if (specs.HeaderSize == frame.Length && messageLength > MODBUS_HEADER_SIZE)
            {
                byte[] mod = frame.Slice(MBAP_SIZE);

                byte[] payload = base.UnBox(mod, out sequenceId, out frameType);

                if (transactionID != (UInt16)(this.transactionID - 1))
                {
                    return null;
                }

                return payload;
            }
            else
            {
                if (frame.Length - MBAP_SIZE < messageLength)
                {
                    return null;
                }

                byte[] mod = new byte[messageLength + FOOTER_CRC_SIZE];
                Buffer.BlockCopy(frame, MBAP_SIZE, mod, 0, messageLength);

                // Generate CRC
                Buffer.BlockCopy(BitConverter.GetBytes(CommUtils.Crc16Modbus.Crc16(mod.Length - FOOTER_CRC_SIZE, mod)), 0, mod, mod.Length - FOOTER_CRC_SIZE, FOOTER_CRC_SIZE);

                byte[] payload = base.UnBox(mod, out sequenceId, out frameType);

                if (transactionID != (UInt16)(this.transactionID - 1))
                {
                    return null;
                }

                return payload;
            }
        }
    }
}
