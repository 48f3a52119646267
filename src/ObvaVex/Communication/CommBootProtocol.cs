/*
 * Frames bootloader commands for a CommChannel485 link and checks the replies. ExecuteCommand
 * drives each exchange. Box wraps the payload as STX, ADR, a 16-bit big-endian total length, the
 * command byte, the payload, a big-endian CRC16-CCITT and ETX. Transmit sends it, and Receive
 * reads one frame back, retrying up to the channel's SendRetries. UnBox validates that frame and
 * returns its payload, and a reply whose command byte is Response becomes an Err from its first
 * payload byte. ChangeBaudrate and ChangeReceiveTimeout disconnect and reconnect the one channel
 * that every other call uses.
 */
using System;
using ObvaVex.Utils;

namespace ObvaVex.Communication
{
    internal class CommBootProtocol : IDisposable
    {
        /// <summary>
        /// Command byte values. The flash pairs sit at 0x10–0x19, with writes even and reads odd;
        /// Response (0x0F) marks a plain status reply.
        /// </summary>
        public enum CommBootCmds : byte
        {
            Hello = 0x00,
            Reboot = 0x02,
            BaudChange = 0x03,
            SwitchApp = 0x04,
            Boot = 0x05,
            WriteBoot = 0x10,
            ReadBoot = 0x11,
            WriteOS = 0x12,
            ReadOS = 0x13,
            WriteFlash = 0x14,
            ReadFlash = 0x15,
            WriteData = 0x16,
            ReadData = 0x17,
            WriteOEM = 0x18,
            ReadOEM = 0x19,
            
            FSMountVolume = 0x20,
            FSUnMountVolume = 0x21,
            FSFormatVolume = 0x22,
            FSSelectFile = 0x23,
            FSWriteFile = 0x24,
            FSReadFile = 0x25,
            FSRemoveFile = 0x26,
            FSCreateDirectory = 0x27,
            FSRemoveDirectory = 0x28,

            CpuInfo = 0x30,
            HWInfo = 0x31,
            BootInfo = 0x32,
            OSInfo = 0x33,
            WriteRTC = 0x34,
            ReadRTC = 0x35,
            WriteE2PROM = 0x36,
            ReadE2PROM = 0x37,

            AppInvalidate = 0xA0,

            //Responses
            Response = 0x0F,
            Invalid = 0xFF
        }

        /// <summary>
        /// Status codes that a Response frame carries in its first payload byte; GetErr maps them
        /// to Err.
        /// </summary>
        public enum CommBootErr
        {
            Sucess = 0x00,
            ErrCmd = 0x01,
            ErrPacket = 0x02,
            ErrParam = 0x03,
            ErrNoSpace = 0x04,
            ErrAccess = 0x05,
            ErrWrite = 0x06,
            ErrRead = 0x07,
            ErrExists = 0x08,
            ErrUnknown = 0xFF
        }
        /// <summary>
        /// A 2048-byte chunk plus a 4-byte offset equals MaxDataLen (2052), and adding the 8-byte
        /// Overhead gives MaxMsgLen (2060).
        /// </summary>
        private const ushort FlashRoutinesChunkMaxSize = 2048;
        private const ushort FlashRoutinesOffsetSize = 4;

        public const ushort MaxMsgLen = 2060;
        public const ushort MaxDataLen = 2052;
        public const ushort MaxFSNameLen = 259;
        private const byte STX = 0x02;
        private const byte ADR = 0x00;
        private const byte ETX = 0x03;

        /// <summary>
        /// The header is STX, ADR, two length bytes and the command; the footer is two CRC bytes
        /// and ETX.
        /// </summary>
        private const byte HeaderSize = 5;
        private const byte FooterSize = 3;
        private const byte Overhead = HeaderSize + FooterSize;
        /// <summary>
        /// Used by Connect, and restored by ChangeReceiveTimeout when it is called without an
        /// argument.
        /// </summary>
        private const int ReceiveTimeoutDefault = 2000;
        private CommChannel485 channel;

        public CommBootProtocol(string comPort)
        {
            channel = new CommChannel485();
            // Starts at 115200; ChangeBaudrate later changes the rate in this same SerialConfig.
            channel.SerialConfig = new SerialCfg(comPort) { BaudRate = CommMasterTypes.Baudrates.Baud_115200 };
        }

        public Err Connect()
        {
            var ret = Err.Ok;
            // An already open channel is reset instead of reopened.
            if (!channel.Connected)
            {
                ret = channel.ConnectEx(ReceiveTimeoutDefault, 500);
            }
            else
            {
                channel.Reset();
            }

            return ret;
        }

        public Err Disconnet()
        {
            return channel.Disconnect();
        }
        public Err ChangeBaudrate(CommMasterTypes.Baudrates baudrate)
        {
            // Closes and reopens the port at the new rate; because Connect uses
            // ReceiveTimeoutDefault, this also brings back the default receive timeout.
            Disconnet();
            channel.SerialConfig.BaudRate = baudrate;
            return Connect();
        }

        /// <summary>
        /// Sends the frame and waits for a reply, repeating the pair until one succeeds. With
        /// SendRetries = 3 there are at most three attempts, and the trace is written after the
        /// second and third, reporting 1 and 2. The do-while still makes one attempt when
        /// SendRetries is 0 or less.
        /// </summary>
        private Err Transmit(byte[] request, out byte[] response)
        {
            response = new byte[0];
            var retries = channel.SendRetries;
            
            // Frames longer than MaxMsgLen are refused before the port is touched.
            if (request.Length > MaxMsgLen)
            {
                return CommErr.SetErr(Err.Boot_MessageToBeSentTooLong, request.Length, MaxMsgLen);
            }

            Err err;
            do
            {
                err = Send(request);
                if (err == Err.Ok)
                {
                    err = Receive(out response);
                }
                if (retries != channel.SendRetries)
                {
                    CommTrace.Trace(this, "Send failed. Retried {0} time", (channel.SendRetries - retries).ToString());
                }

                retries--;
            } while (err != Err.Ok && retries > 0);
            return err;
        }

        private Err Receive(out byte[] response)
        {
            Err err;
            response = new byte[0];
            var bytes = new byte[MaxMsgLen];

            
            // Reads the fixed 5-byte header first to learn the total length, then reads the rest
            // into the same buffer right after it.
            err = channel.Receive(bytes, 0, HeaderSize);
            
            if (err == Err.Ok)
            {
                var pos = 0;
                if (bytes[pos++] == STX)
                {
                    if (bytes[pos++] == ADR)
                    {
                        ushort length;
                        length = bytes[pos++];
                        length <<= 8;
                        length += bytes[pos++];

                        var rcvdByte = bytes[pos++];
                        // The length covers the whole frame, so it must be at least Overhead (8)
                        // and fit in the 2060-byte buffer.
                        if (length < Overhead || length > bytes.Length)
                        {
                            err = Err.Boot_ReceivedInvalidMessage;
                        }
                        else if (Enum.IsDefined(typeof(CommBootCmds), (CommBootCmds)(bytes[4])))
                        {
                            //the header is valid, lets receive the rest of the message
                            err = channel.Receive(bytes, pos, length - HeaderSize);
                            if (err == Err.Ok)
                            {
                                //copy the message
                                response = new byte[length];
                                // response holds the whole frame, header and footer included, for
                                // UnBox to check.
                                Buffer.BlockCopy(bytes, 0, response, 0, length);
                            }
                        }
                        else
                        {
                            // The unrecognised command byte is carried in the error.
                            err = CommErr.SetErr(Err.Boot_ReceivedUnknowCommand, (rcvdByte));
                            
                        }
                        
                    }
                    else
                    {
                        err = Err.Boot_ReceivedInvalidMessage;
                    }
                }
                else
                {
                    err = Err.Boot_ReceivedInvalidMessage;
                }
            }
            return err;
        }

        private Err Send(byte[] request)
        {
            return channel.Send(request, 0, request.Length);
        }

        /// <summary>
        /// Returns Boot_ReceivedInvalidMessage when UnBox rejects the reply. response stays null
        /// both in that case and on transmit errors.
        /// </summary>
        public Err ExecuteCommand(CommBootCmds cmd, byte[] request, out byte[] response)
        {
            response = null;
            var resBytes = new byte[0];
            var req = Box(cmd, request);
            var err = Transmit(req, out resBytes);

            if (err == Err.Ok)
            {
                bool needGetErr;
                response = UnBox(cmd, resBytes, out needGetErr);
                if (response != null)
                {
                    // if the response will be in the payload we should handle it!
                    if (needGetErr)
                    {
                        // For a Response frame the status byte decides the result, while response
                        // still holds the payload for the caller.
                        return GetErr(response);
                    }
                    return Err.Ok;
                }
                err = Err.Boot_ReceivedInvalidMessage;
            }
            return err;
        }

        public byte[] Box(CommBootCmds cmd, byte[] data)
        {
            // Example: a 4-byte payload gives a length of 12, sent as 00 0C, in a 12-byte frame.
            ushort length = (ushort)(data.Length + Overhead);
            var fullMsg = new byte[length];
            int pos = 0;

            fullMsg[pos++] = STX;
            fullMsg[pos++] = ADR;
            fullMsg[pos++] = (byte)((length & 0xFF00) >> 8);
            fullMsg[pos++] = (byte)(length & 0xFF);
            fullMsg[pos++] = (byte)cmd;

            Buffer.BlockCopy(data, 0, fullMsg, pos, data.Length);

            pos += data.Length;

            // The CRC covers the header and payload (the first pos bytes), then continues over the
            // ETX byte through Crc16Ex; UnBox repeats the same calculation on receipt.
            var crc = Crc16_CCITT.Crc16(pos, fullMsg);
            crc = Crc16_CCITT.Crc16Ex(crc, 1, new byte[] { ETX });

            fullMsg[pos++] = (byte)((crc & 0xFF00) >> 8);
            fullMsg[pos++] = (byte)(crc & 0xFF);
            fullMsg[pos++] = ETX;

            return fullMsg;
        }
        /// <summary>
        /// Returns null on any framing, command or CRC mismatch. responseOnly is set when the reply
        /// uses the generic Response code instead of echoing cmd.
        /// </summary>
        public byte[] UnBox(CommBootCmds cmd, byte[] msg, out bool responseOnly)
        {
            int pos = 0;
            responseOnly = false;
            if (msg[pos++] != STX || msg[pos++] != ADR)
            {
                return null;
            }
            ushort length;
            length = msg[pos++];
            length <<= 8;
            length += msg[pos++];

            // The length field must equal the actual frame length.
            if (length != msg.Length || length < Overhead)
            {
                return null;
            }
            var rcvdCmd = msg[pos++];
            if (rcvdCmd == (byte)CommBootCmds.Response)
            {
                responseOnly = true;
            }
            else if (((byte)cmd == rcvdCmd))
            {
                responseOnly = false;
            }
            else
            {
                return null;
            }

            var dataLength = length - Overhead;
            var data = new byte[dataLength];

            Buffer.BlockCopy(msg, pos, data, 0, dataLength);
            pos += dataLength;

            //check crc
            ushort rcvdCrc;
            rcvdCrc = msg[pos++];
            rcvdCrc <<= 8;
            rcvdCrc += msg[pos++];

            var crc = Crc16_CCITT.Crc16(HeaderSize + dataLength, msg);
            crc = Crc16_CCITT.Crc16Ex(crc, 1, new byte[] { ETX });
            if (rcvdCrc != crc)
            {
                return null;
            }

            if (msg[pos++] != ETX)
            {
                return null;
            }
            return data;
        }

        /// <summary>
        /// An empty payload and a code not defined in CommBootErr both map to ErrUnknown.
        /// </summary>
        private CommBootErr GetTargetErr(byte[] response)
        {
            if (response.Length != 0)
            {

                var code = response[0];
                if (Enum.IsDefined(typeof(CommBootErr), (CommBootErr)(code)))
                {
                    return (CommBootErr)code;
                }
            }
            return CommBootErr.ErrUnknown;
        }

        private Err GetErr(byte[] response)
        {
            switch (GetTargetErr(response))
            {
                case CommBootErr.Sucess:
                    return Err.Ok;
                case CommBootErr.ErrCmd:
                    return Err.Boot_InvalidCommand;

                case CommBootErr.ErrPacket:
                    return Err.Boot_InvalidPacket;

                case CommBootErr.ErrParam:
                    return Err.Boot_InvalidParam;

                case CommBootErr.ErrNoSpace:
                    return Err.Boot_NoSpace;

                case CommBootErr.ErrAccess:
                    return Err.Boot_NoAccess;

                case CommBootErr.ErrWrite:
                    return Err.Boot_CannotWrite;

                case CommBootErr.ErrRead:
                    return Err.Boot_CannotRead;

                case CommBootErr.ErrExists:
                    return Err.Boot_DoesNotExist;


                case CommBootErr.ErrUnknown:
                default:
                    return Err.Boot_Unknown;
            }
        }

        /// <summary>
        /// Reconnects only when the value changes, so repeated calls with the same timeout leave
        /// the port alone.
        /// </summary>
        public Err ChangeReceiveTimeout(int receiveTimeout = ReceiveTimeoutDefault)
        {
            if (channel.ReceiveTimeout != receiveTimeout)
            {
                channel.Disconnect();           
                return channel.ConnectEx(receiveTimeout, 100);
            }

            return Err.Ok;
        }

        #region IDisposable Support
        public void Dispose()
        {
            if (channel != null)
            {
                channel.Disconnect();
                channel?.Dispose();
            }
        }
        #endregion

    }
}
