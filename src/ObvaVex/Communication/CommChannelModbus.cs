/*
 * Wraps an inner channel in a framed protocol. Box lays out node, function, sequence, frame type
 * and payload length bytes, then the payload and a CRC16 footer. UnBox checks and strips those
 * bytes, and returns null when the frame is too short, its length byte overruns the data, or the
 * CRC differs. UnBox also stores the node and function bytes it read in instance fields, and
 * ReceiveFrame compares them with the function constant and the expected node after the base read.
 * GetConfig caps the device-reported frame size at 256 bytes and resizes both buffers,
 * reconnecting a CommChannel485 around the change.
 */
using System;
using System.Linq;
using System.Reactive;


using ObvaVex;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Collections.Concurrent;
using ObvaVex.Utils;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Header layout, one byte each in this order: node, function, sequence id, frame type, payload
    /// length. The payload follows, then a two-byte CRC. A three-byte payload therefore gives a 5 +
    /// 3 + 2 = 10 byte frame.
    /// </summary>
    internal class CommChannelModbus : CommChannel2ndLevelBase
    {
        private const int HEADER_NODE_SIZE = 1;
        private const int HEADER_FUNC_SIZE = 1;
        private const int HEADER_SEQUENCEID_SIZE = 1;
        private const int HEADER_FRAME_SIZE = 1;
        private const int HEADER_SIZE_SIZE = 1;
        /// <summary>
        /// Byte index of the payload length field. It is the fifth header byte, after node,
        /// function, sequence and frame type.
        /// </summary>
        private const int HEADER_SIZE_OFFSET = 4;

        // Header size of Modbus packets (RCS + ...)
        protected const int MODBUS_HEADER_SIZE = HEADER_NODE_SIZE + HEADER_FUNC_SIZE + HEADER_SEQUENCEID_SIZE + HEADER_FRAME_SIZE + HEADER_SIZE_SIZE;
        // Size of Modbus packets footer (CRC16)
        protected const int FOOTER_CRC_SIZE = 2;

        /// <summary>
        /// The footer holds only the CRC, so the two sizes are equal.
        /// </summary>
        private const int FOOTER_SIZE = FOOTER_CRC_SIZE;

        private const int MSG_LEN_SIZE = 4;
        private const int DEFAULT_RETRIES = 3;
        /// <summary>
        /// Caps both buffers here and in GetConfig, whatever frame size the device reports.
        /// </summary>
        private const int MODBUS_MAX_FRAME_SIZE = 256;

        /// <summary>
        /// Function byte written into every outgoing frame. ReceiveFrame rejects replies whose
        /// function byte differs.
        /// </summary>
        private const byte MODBUS_BASE_FUNC_ID = 100;
        internal const byte MODBUS_DEFAULT_TARGET_NODE = 0xf8;

        /// <summary>
        /// Node used when no override address is set. It stays 0 until SetTargetNode is called,
        /// because the constructor does not assign it.
        /// </summary>
        byte targetNode;

        // Last received node and function
        byte unboxedNode;
        /// <summary>
        /// Reset to 0 at the start of every UnBox call, so a frame rejected as too short leaves 0
        /// in both fields.
        /// </summary>
        byte unboxedFuncID;

        /// <summary>
        /// Sets the base-class sizing before any traffic. The Specs block tells the base layer that
        /// the header is 5 bytes and the payload length sits in one byte at offset 4, followed by a
        /// 2-byte footer.
        /// </summary>
        internal CommChannelModbus(ICommChannel channel)
        {
            messageLengthSize = MSG_LEN_SIZE;
            this.channel = channel;

            ReceiveBufferSize = MODBUS_MAX_FRAME_SIZE;
            SendBufferSize = MODBUS_MAX_FRAME_SIZE;
            // Sized to the 256-byte maximum once. GetConfig only changes ReceiveBufferSize and
            // SendBufferSize, not this array.
            receiveMsgBuffer = new byte[MODBUS_MAX_FRAME_SIZE];

            specs = new Specs
            {
                DefaultRetries = DEFAULT_RETRIES,
                HeaderSize = MODBUS_HEADER_SIZE,
                PayloadSizeOffset = HEADER_SIZE_OFFSET,
                PayloadSizeSize = HEADER_SIZE_SIZE,
                FooterSize = FOOTER_SIZE
            };

            // Device configuration of size
            configured = false;
        }

        /// <summary>
        /// Force a speific node ID when sending messages.
        /// </summary>
        /// <param name="node">ID of the node.</param>
        public Err SetTargetNode(byte node)
        {
            targetNode = node;
            return Err.Ok;
        }

        /// <summary>
        /// Picks the override address when it is zero or more, and otherwise the target node.
        /// </summary>
        protected override byte[] Box(byte sequenceId, FrameType frameType, byte[] payload)
        {
            // Se existe um node override então utilizar, caso contrário utilizar o node por defeito.
            byte node = overrideAddress >= 0 ? (byte)overrideAddress : targetNode;

            // Total frame size is header plus payload plus CRC. The CRC bytes are filled last,
            // once the header and body are in place.
            byte[] buffer = new byte[MODBUS_HEADER_SIZE + payload.Length + FOOTER_CRC_SIZE];

            int offset = 0;

            // Header
            Buffer.BlockCopy(BitConverter.GetBytes((short)node), 0, buffer, offset, HEADER_NODE_SIZE); offset += HEADER_NODE_SIZE;
            // Each header field is taken from a two-byte short, and only its first byte is copied.
            // On a little-endian machine that is the low byte. The payload length is cast to byte
            // first, so only its low 8 bits are sent: 300 becomes 44.
            Buffer.BlockCopy(BitConverter.GetBytes((short)MODBUS_BASE_FUNC_ID), 0, buffer, offset, HEADER_FUNC_SIZE); offset += HEADER_FUNC_SIZE;
            Buffer.BlockCopy(BitConverter.GetBytes((short)sequenceId), 0, buffer, offset, HEADER_SEQUENCEID_SIZE); offset += HEADER_SEQUENCEID_SIZE;
            Buffer.BlockCopy(BitConverter.GetBytes((short)(byte)frameType), 0, buffer, offset, HEADER_FRAME_SIZE); offset += HEADER_FRAME_SIZE;
            Buffer.BlockCopy(BitConverter.GetBytes((short)(byte)payload.Length), 0, buffer, offset, HEADER_SIZE_SIZE); offset += HEADER_SIZE_SIZE;

            // Body
            Buffer.BlockCopy(payload, 0, buffer, offset, payload.Length);
            // Offset now equals the count of header and payload bytes. That count is passed to the
            // CRC routine, and the CRC is written at this position.
            offset += payload.Length;

            // Footer CRC16
            Buffer.BlockCopy(BitConverter.GetBytes(CommUtils.Crc16Modbus.Crc16(offset, buffer)), 0, buffer, offset, 2);

            return buffer;
        }

        /// <summary>
        /// Parses a frame laid out as Box writes it. Every out value is given a default first, so
        /// the early null returns still leave them assigned.
        /// </summary>
        protected override byte[] UnBox(byte[] frame, out byte sequenceId, out FrameType frameType)
        {
            int offset = 0;
            unboxedNode = 0;
            unboxedFuncID = 0;
            sequenceId = 0;
            frameType = FrameType.Busy;

            // Comparar o tamanho recebido
            if (frame.Length < MODBUS_HEADER_SIZE)
            {
                return null;
            }

            // Node
            unboxedNode = frame[offset]; offset++;

            // Function
            unboxedFuncID = frame[offset]; offset++;

            // Sequence
            sequenceId = frame[offset]; offset++;

            // Frame type
            frameType = (FrameType)frame[offset]; offset++;

            // Payload Size
            byte payloadLength = frame[offset]; offset++;

            // A frame of exactly header plus two footer bytes, with a zero length byte, returns an
            // empty payload directly, without comparing the footer against a CRC.
            if (payloadLength == 0 && offset + 2 == frame.Length)
            {
                return new byte[0];
            }

            // Verifica se o tamanho dos dados do datagrama não supera o recebido
            if (frame.Length - offset - FOOTER_SIZE < payloadLength)
            {
                return null;
            }

            // Dados
            byte[] payload = new byte[payloadLength];
            Buffer.BlockCopy(frame, offset, payload, 0, payloadLength);
            offset += payloadLength;

            // Verificar CRC
            if (BitConverter.ToUInt16(frame, offset) != CommUtils.Crc16Modbus.Crc16(offset, frame))
            {
                return null;
            }

            return payload;
        }

        /// <summary>
        /// Adds protocol checks on top of the base read. Any null payload is reported as a CRC
        /// mismatch, then the function byte and the node left by the latest UnBox must match.
        /// </summary>
        protected override Err ReceiveFrame(out FrameInfo frameInfo)
        {
            Err err = base.ReceiveFrame(out frameInfo);

            if (err != Err.Ok)
            {
                return err;
            }

            if (frameInfo.Payload == null)
            {
                return Err.LayerModbus_CrcNotMatch;
            }

            // Se for uma função diferente, retornar erro
            if (unboxedFuncID != MODBUS_BASE_FUNC_ID)
            {
                // The received function id is passed along as detail for the error.
                return CommErr.SetErr(Err.LayerModbus_FuncIdNotMatch, unboxedFuncID);
            }

            // Se existe um node override então utilizar, caso contrário utilizar o node por defeito.
            byte node = overrideAddress >= 0 ? (byte)overrideAddress : targetNode;

            // Se for um node diferente, retornar erro
            if (unboxedNode != node)
            {
                return CommErr.SetErr(Err.LayerModbus_NodeNotMatch, unboxedNode, node);
            }

            return err;
        }

        /// <summary>
        /// Compares the device's frame size, capped at 256, with the receive size before the base
        /// call. For example, a reported 512 becomes 256, and a reported 128 resizes both buffers
        /// to 128.
        /// </summary>
        protected override Err GetConfig()
        {
            int lastSize = ReceiveBufferSize;

            Err err = base.GetConfig();

            if (err == Err.Ok)
            {
                int newSize = Math.Min(Config.TargetFrameSize, MODBUS_MAX_FRAME_SIZE);

                if (newSize != lastSize)
                {
                    // For a CommChannel485 the new buffer sizes are applied between Disconnect and
                    // Connect. Other channel types are resized in place while connected.
                    if (channel is CommChannel485)
                    {
                        channel.Disconnect();
                    }

                    ReceiveBufferSize = newSize;
                    SendBufferSize = newSize;

                    if (channel is CommChannel485)
                    {
                        channel.Connect();
                    }
                }
            }

            return err;
        }
    }
}
