/*
 * Exposes bootloader operations over a serial link as calls that return an error description: each
 * method builds a byte payload, passes it with a command code to the CommBootProtocol instance it
 * owns, and turns the resulting Err into text through CommErr.GetErrDescr. Handshake treats a null
 * or empty description as success. Multi-byte numbers are packed big-endian. Flash and file
 * transfers larger than one frame are split by the *BufferSafe helpers into blocks at increasing
 * offsets, each sent through a single-frame *Generic call and stopping at the first error. Connect
 * must come before any command, and BaudChange and Handshake reopen the shared link while they
 * run.
 */
using System;
using System.Linq;
using System.Text;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Owns one CommBootProtocol for its whole lifetime; Dispose disconnects and releases it.
    /// </summary>
    public class CommBootMaster : IDisposable
    {
        /// <summary>
        /// Short receive timeout used only while probing with Hello, so a failed probe returns
        /// quickly compared with the protocol default of 2000.
        /// </summary>
        private const int ReceiveTimeoutForHandshake = 100;
        private CommBootProtocol proto;

        public CommBootMaster(string comPort)
        {
            proto = new CommBootProtocol(comPort);
        }

        /// <summary>
        /// Opens the port, or resets the channel if it is already open.
        /// </summary>
        public string Connect()
        {
            return CommErr.GetErrDescr(proto.Connect());
        }
        public string Disconnect()
        {

            return CommErr.GetErrDescr(proto.Disconnet());
        }

        /// <summary>
        /// Makes handshake until timeout
        /// </summary>
        /// <param name="timeoutSecs">Default 10s</param>
        /// <returns></returns>
        public string Handshake(int timeoutSecs = 10)
        {
            // Retries Hello until it succeeds or more than timeoutSecs seconds have passed since
            // this start time; the elapsed time is checked only after a failed attempt, so the
            // last attempt can run past the limit.
            var dtBegin = DateTime.Now;
            string err;
            do
            {
                // Each probe switches to the short timeout and back, and ChangeReceiveTimeout
                // reconnects the channel whenever the value differs, so every attempt reopens the
                // link twice.
                proto.ChangeReceiveTimeout(ReceiveTimeoutForHandshake);
                err = Hello();
                proto.ChangeReceiveTimeout();
                if (string.IsNullOrEmpty(err))
                {
                    break;
                }

                var dtEnd = DateTime.Now;
                var dt = dtEnd.Subtract(dtBegin);
                if (dt.TotalSeconds > timeoutSecs)
                {
                    break;
                }

            } while (true);
            
            // On timeout this is the description from the most recent failed attempt.
            return err;
        }

        public string Hello()
        {
            // The payload is the five bytes of the word, one byte per char via GetBytes(string).
            var pld = GetBytes("Hello");

            return CommErr.GetErrDescr(proto.ExecuteCommand(CommBootProtocol.CommBootCmds.Hello, pld, out var rawResponse));
        }

        /// <summary>
        /// Answers Boot_FunctionNotSupported locally without sending a frame; the arguments are
        /// ignored.
        /// </summary>
        public string SwitchApp(ushort serNumber, ushort appID)
        {
            return CommErr.GetErrDescr(CommErr.SetErr(Err.Boot_FunctionNotSupported, "SwitchApp"));
        }

        public string Boot()
        {
            // Commands with an empty payload, like this one, send only the command byte inside the
            // frame.
            var pld = new byte[0];
            return CommErr.GetErrDescr(proto.ExecuteCommand(CommBootProtocol.CommBootCmds.Boot, pld, out var rawResponse));
        }

        public string ReBoot()
        {
            var pld = new byte[0];
            return CommErr.GetErrDescr(proto.ExecuteCommand(CommBootProtocol.CommBootCmds.Reboot, pld, out var rawResponse));
        }

        public string BaudChange(CommMasterTypes.Baudrates baudrate)
        {
            // The enum's underlying value is sent as a 4-byte big-endian uint, e.g. an underlying
            // value of 115200 goes out as 00 01 C2 00.
            var baudint = (uint) baudrate;
            var pld = GetBytes(baudint);
            var err = proto.ExecuteCommand(CommBootProtocol.CommBootCmds.BaudChange, pld, out var rawResponse);

            // The local port switches only after the target has acknowledged at the old rate;
            // switching first would lose that reply. On failure the local rate is left unchanged.
            if (err == Err.Ok)
            {
                proto.ChangeBaudrate(baudrate);
            }

            return CommErr.GetErrDescr(err);
        }

        /// <summary>
        /// WriteBoot and WriteOS report progress as a percentage; the other write and read wrappers
        /// pass null and report none.
        /// </summary>
        public string WriteBoot(byte[] bin, uint offset, Action<int> progress)
        {
            return CommErr.GetErrDescr(WriteFlashBufferSafe(CommBootProtocol.CommBootCmds.WriteBoot, bin, offset, progress));
        }
        public string WriteOS(byte[] bin, uint offset, Action<int> progress)
        {
            return CommErr.GetErrDescr(WriteFlashBufferSafe(CommBootProtocol.CommBootCmds.WriteOS, bin, offset, progress));
        }
        /// <summary>
        /// address goes in the same place the other writers use for offset: the leading 4 bytes of
        /// each frame.
        /// </summary>
        public string WriteFlash(byte[] bin, uint address)
        {
            return CommErr.GetErrDescr(WriteFlashBufferSafe(CommBootProtocol.CommBootCmds.WriteFlash, bin, address, null));
        }
        public string WriteData(byte[] bin, uint offset)
        {
            return CommErr.GetErrDescr(WriteFlashBufferSafe(CommBootProtocol.CommBootCmds.WriteData, bin, offset, null));
        }
        public string WriteOEM(byte[] bin, uint offset)
        {
            return CommErr.GetErrDescr(WriteFlashBufferSafe(CommBootProtocol.CommBootCmds.WriteOEM, bin, offset, null));
        }
        /// <summary>
        /// size is a ushort, so one read call covers at most 65535 bytes.
        /// </summary>
        public string ReadBoot(uint offset, ushort size, out byte[] bin, Action<int> progress)
        {
            return CommErr.GetErrDescr(ReadFlashBufferSafe(CommBootProtocol.CommBootCmds.ReadBoot, offset, size, out bin, progress));
        }
        public string ReadOS(uint offset, ushort size, out byte[] bin, Action<int> progress)
        {
            return CommErr.GetErrDescr(ReadFlashBufferSafe(CommBootProtocol.CommBootCmds.ReadOS, offset, size, out bin, progress));
        }
        public string ReadFlash(uint offset, ushort size, out byte[] bin)
        {
            return CommErr.GetErrDescr(ReadFlashBufferSafe(CommBootProtocol.CommBootCmds.ReadFlash, offset, size, out bin, null));
        }
        public string ReadData(uint offset, ushort size, out byte[] bin)
        {
            return CommErr.GetErrDescr(ReadFlashBufferSafe(CommBootProtocol.CommBootCmds.ReadData, offset, size, out bin, null));
        }
        public string ReadOEM(uint offset, ushort size, out byte[] bin)
        {
            return CommErr.GetErrDescr(ReadFlashBufferSafe(CommBootProtocol.CommBootCmds.ReadOEM, offset, size, out bin, null));
        }

        public string AppInvalidate()
        {
            var pld = new byte[0];
            return CommErr.GetErrDescr(proto.ExecuteCommand(CommBootProtocol.CommBootCmds.AppInvalidate, pld, out var rawResponse));
        }

        public string FSMountVolume(string volumeName)
        {
            // The length is checked in chars against MaxFSNameLen (259) before anything is sent,
            // and a longer name is rejected with both lengths in the error. The same check guards
            // every file-system call that takes a name.
            if (volumeName.Length > CommBootProtocol.MaxFSNameLen)
            {
                return CommErr.GetErrDescr(CommErr.SetErr(Err.Boot_FileSystemStringTooLong, volumeName.Length, CommBootProtocol.MaxFSNameLen));
            }
            var pld = GetBytes(volumeName);
            return CommErr.GetErrDescr(proto.ExecuteCommand(CommBootProtocol.CommBootCmds.FSMountVolume, pld, out var rawResponse));
        }
        public string FSUnMountVolume(string volumeName)
        {
            if (volumeName.Length > CommBootProtocol.MaxFSNameLen)
            {
                return CommErr.GetErrDescr(CommErr.SetErr(Err.Boot_FileSystemStringTooLong, volumeName.Length, CommBootProtocol.MaxFSNameLen));
            }
            var pld = GetBytes(volumeName);
            return CommErr.GetErrDescr(proto.ExecuteCommand(CommBootProtocol.CommBootCmds.FSUnMountVolume, pld, out var rawResponse));
        }
        public string FSFormatVolume(string volumeName)
        {
            if (volumeName.Length > CommBootProtocol.MaxFSNameLen)
            {
                return CommErr.GetErrDescr(CommErr.SetErr(Err.Boot_FileSystemStringTooLong, volumeName.Length, CommBootProtocol.MaxFSNameLen));
            }
            var pld = GetBytes(volumeName);
            return CommErr.GetErrDescr(proto.ExecuteCommand(CommBootProtocol.CommBootCmds.FSFormatVolume, pld, out var rawResponse));
        }
        /// <summary>
        /// FSWriteFile, FSReadFile and FSRemoveFile carry no name in their payloads, only an offset
        /// or nothing.
        /// </summary>
        public string FSSelectFile(string fullFileName)
        {
            if (fullFileName.Length > CommBootProtocol.MaxFSNameLen)
            {
                return CommErr.GetErrDescr(CommErr.SetErr(Err.Boot_FileSystemStringTooLong, fullFileName.Length, CommBootProtocol.MaxFSNameLen));
            }
            var pld = GetBytes(fullFileName);
            return CommErr.GetErrDescr(proto.ExecuteCommand(CommBootProtocol.CommBootCmds.FSSelectFile, pld, out var rawResponse));
        }
        public string FSWriteFile(uint offset, byte[] bin)
        {
            return CommErr.GetErrDescr(FSWriteFileBufferSafe(offset, bin, null));
        }
        /// <summary>
        /// Private, so file reads are reachable only from inside this class.
        /// </summary>
        private string FSReadFile(uint offset, ushort size, out byte[] bin)
        {
            return CommErr.GetErrDescr(FSReadFileBufferSafe(offset, size, out bin, null));
        }
        public string FSRemoveFile()
        {
            var pld = new byte[0];
            return CommErr.GetErrDescr(proto.ExecuteCommand(CommBootProtocol.CommBootCmds.FSRemoveFile, pld, out var rawResponse));
        }
        public string FSCreateDirectory(string fullDirName)
        {
            if (fullDirName.Length > CommBootProtocol.MaxFSNameLen)
            {
                return CommErr.GetErrDescr(CommErr.SetErr(Err.Boot_FileSystemStringTooLong, fullDirName.Length, CommBootProtocol.MaxFSNameLen));
            }
            var pld = GetBytes(fullDirName);
            return CommErr.GetErrDescr(proto.ExecuteCommand(CommBootProtocol.CommBootCmds.FSCreateDirectory, pld, out var rawResponse));
        }
        public string FSRemoveDirectory(string fullDirName)
        {
            if (fullDirName.Length > CommBootProtocol.MaxFSNameLen)
            {
                return CommErr.GetErrDescr(CommErr.SetErr(Err.Boot_FileSystemStringTooLong, fullDirName.Length, CommBootProtocol.MaxFSNameLen));
            }
            var pld = GetBytes(fullDirName);
            return CommErr.GetErrDescr(proto.ExecuteCommand(CommBootProtocol.CommBootCmds.FSRemoveDirectory, pld, out var rawResponse));
        }

        /// <summary>
        /// InfoCPU, InfoHw and the E2Prom calls answer Boot_FunctionNotSupported locally without
        /// sending a frame.
        /// </summary>
        public string InfoCPU()
        {
            return CommErr.GetErrDescr(CommErr.SetErr(Err.Boot_FunctionNotSupported, "InfoCPU"));
        }
        public string InfoHw()
        {
            return CommErr.GetErrDescr(CommErr.SetErr(Err.Boot_FunctionNotSupported, "InfoHW"));
        }
        /// <summary>
        /// The reply payload is decoded as ASCII; info stays empty when the command fails.
        /// </summary>
        public string InfoBoot(out string info)
        {
            info = "";
            var pld = new byte[0];
            var err = proto.ExecuteCommand(CommBootProtocol.CommBootCmds.BootInfo, pld, out var rawResponse);
            if (err == Err.Ok)
            {
                info = Encoding.ASCII.GetString(rawResponse, 0, rawResponse.Length);
            }
            return CommErr.GetErrDescr(err);
        }
        public string InfoOS(out string info)
        {
            info = "";
            var pld = new byte[0];
            var err = proto.ExecuteCommand(CommBootProtocol.CommBootCmds.OSInfo, pld, out var rawResponse);
            if (err == Err.Ok)
            {
                info = Encoding.ASCII.GetString(rawResponse, 0, rawResponse.Length);
            }
            return CommErr.GetErrDescr(err);
        }

        public string WriteRTC(DateTime dateTime)
        {
            // Seven bytes: the year as a big-endian 16-bit value, then month, day, hour, minute
            // and second one byte each; milliseconds and DateTime.Kind are not sent.
            var pld = new byte[7];
            var p = 0;
            pld[p++] = (byte)((ushort)dateTime.Year >> 8);
            pld[p++] = (byte)((ushort)dateTime.Year);
            pld[p++] = (byte)(dateTime.Month);
            pld[p++] = (byte)(dateTime.Day);
            pld[p++] = (byte)(dateTime.Hour);
            pld[p++] = (byte)(dateTime.Minute);
            pld[p++] = (byte)(dateTime.Second);

            return CommErr.GetErrDescr(proto.ExecuteCommand(CommBootProtocol.CommBootCmds.WriteRTC, pld, out var rawResponse));
        }
        public string ReadRTC(out DateTime dateTime)
        {
            // Stays default(DateTime) when the command fails.
            dateTime = new DateTime();
            var pld = new byte[0];
            var err = proto.ExecuteCommand(CommBootProtocol.CommBootCmds.ReadRTC, pld, out var rawResponse);
            if (err == Err.Ok)
            {
                var buf = rawResponse;
                var p = 0;
                // Parses the same seven-byte layout that WriteRTC sends.
                int year = buf[p++] << 8;
                year += buf[p++];
                // C# evaluates constructor arguments left to right, so the p++ reads come out in
                // month, day, hour, minute, second order. A reply shorter than seven bytes, or a
                // field out of range such as month 0, makes this line throw instead of returning
                // an error.
                dateTime = new DateTime(year, buf[p++], buf[p++], buf[p++], buf[p++], buf[p++]);
            }
            
            
            return CommErr.GetErrDescr(err);
        }
        public string WriteE2Prom(byte bank, ushort offset, byte[] data)
        {
            return CommErr.GetErrDescr(CommErr.SetErr(Err.Boot_FunctionNotSupported, "WriteE2Prom"));
        }
        public string ReadE2Prom(byte bank, ushort offset, ushort size, out byte[] data)
        {
            // data is set to an empty array rather than left null.
            data = new byte[0];
            return CommErr.GetErrDescr(CommErr.SetErr(Err.Boot_FunctionNotSupported, "ReadE2Prom"));
        }

        #region "Huge Writes"

        /// <summary>
        /// Blocks are at most MaxDataLen - 4 = 2048 bytes, so the 4-byte offset plus the data fits
        /// in MaxDataLen. Data shorter than 2052 bytes goes as one unpadded frame. Otherwise
        /// NormalizeSize rounds each block up to a multiple of 128, and the final partial block is
        /// padded with zeros to that size.
        /// </summary>
        private Err WriteFlashBufferSafe(CommBootProtocol.CommBootCmds cmd, byte[] bin, uint offset, Action<int> progress = null)
        {
            var maxDataLen = CommBootProtocol.MaxDataLen;
            if (bin.Length < maxDataLen)
            {
                var err = WriteFlashGeneric(cmd, bin, offset);
                progress?.Invoke(100);
                return err;
            }

            var maxBlockLen = (ushort) (maxDataLen - 4);
            var blockLen = maxBlockLen;
            uint i = 0;
            Err err2;

            do
            {
                // Trace for 5000 bytes: blocks of 2048 at offset+0 and offset+2048, then 904
                // remain; NormalizeSize turns 904 into 1024, so the third frame carries 904 data
                // bytes and 120 zeros, and i ends at 5120, which ends the loop.
                blockLen = NormalizeSize(blockLen, maxBlockLen, 128);
                var bytes = new byte[blockLen];
                // Only the bytes left in bin are copied; the rest of the newly allocated block
                // stays zero.
                Buffer.BlockCopy(bin, (int) i, bytes, 0, (int) Math.Min(bin.Length - i, blockLen));
                // Each block is written at offset + i, so target addresses advance by the padded
                // block size.
                err2 = WriteFlashGeneric(cmd, bytes, offset + i);

                if (err2 != Err.Ok)
                {
                    break;
                }

                i += blockLen;
                if (bin.Length - i < blockLen)
                {
                    blockLen = (ushort) (bin.Length - i);
                }
                // Progress is i as a percentage of bin.Length, reported after each successful
                // block.
                progress?.Invoke((int)(i * 100) / bin.Length);
            } while (i < bin.Length);
            // Returns the error of the first failing block, with the earlier blocks already
            // written, or Ok after the last block.
            return err2;
        }
        /// <summary>
        /// Builds one write frame: a 4-byte big-endian offset followed by the data. Odd command
        /// codes outside 16–25 are rejected before sending; even codes are not range-checked here.
        /// </summary>
        private Err WriteFlashGeneric(CommBootProtocol.CommBootCmds cmd, byte[] bin, uint offset)
        {
            if ((int)cmd % 2 != 0)
            {
                if ((int)cmd < 16 || (int)cmd > 16 + 9)
                {
                    return Err.Boot_FlashUnknownCommand;
                }
            }
            var pld = new byte[4 + bin.Length];
            var p = 0;
            pld[p++] = (byte)(offset >> 24);
            pld[p++] = (byte)(offset >> 16);
            pld[p++] = (byte)(offset >> 8);
            pld[p++] = (byte)(offset >> 0);

            Buffer.BlockCopy(bin, 0, pld, p, bin.Length);

            return proto.ExecuteCommand(cmd, pld, out var rawResponse);
        }
        /// <summary>
        /// Below 2052 bytes this is a single request. Otherwise it reads blocks of MaxDataLen
        /// (2052) at increasing offsets, with the last block cut to what remains (5000 bytes become
        /// 2052, 2052 and 896). Each block is copied into bin at cntRead, and the loop stops at the
        /// first error, leaving bin partly filled.
        /// </summary>
        private Err ReadFlashBufferSafe(CommBootProtocol.CommBootCmds cmd, uint offset, ushort size, out byte[] bin, Action<int> progress = null)
        {
            var maxDataLen = CommBootProtocol.MaxDataLen;
            if (size < maxDataLen)
            {
                // In this path bin is the returned payload, so its length follows the reply rather
                // than size.
                var err = ReadFlashGeneric(cmd, offset, size, out bin);
                progress?.Invoke(100);

                return err;
            }

            var maxBlockLen = maxDataLen;
            var blockLen = maxBlockLen;
            ushort cntRead = 0;

            bin = new byte[size];
            Err err2;
            do
            {
                var bytes = new byte[blockLen];
                err2 = ReadFlashGeneric(cmd, offset + cntRead, blockLen, out bytes);
                if (err2 != Err.Ok)
                {
                    break;
                }

                Buffer.BlockCopy(bytes, 0, bin, cntRead, blockLen);
                cntRead += blockLen;
                if (bin.Length - cntRead < blockLen)
                {
                    blockLen = (ushort)(bin.Length - cntRead);
                }
                progress?.Invoke(cntRead * 100 / bin.Length);
            } while (cntRead < bin.Length);
            return err2;
        }
        /// <summary>
        /// The request payload is a 4-byte big-endian offset and a 2-byte big-endian size; offset
        /// 0x1000 with size 256 gives 00 00 10 00 01 00. Even command codes outside 16–25 are
        /// rejected, and odd codes pass.
        /// </summary>
        private Err ReadFlashGeneric(CommBootProtocol.CommBootCmds cmd, uint offset, ushort size, out byte[] bin)
        {
            bin = new byte[0];
            if ((int)cmd % 2 != 1)
            {
                if ((int)cmd < 16 || (int)cmd > 16 + 9)
                {
                    return Err.Boot_FlashUnknownCommand;
                }
            }

            var pld = new byte[4 + 2];
            var p = 0;
            pld[p++] = (byte)(offset >> 24);
            pld[p++] = (byte)(offset >> 16);
            pld[p++] = (byte)(offset >> 8);
            pld[p++] = (byte)(offset >> 0);
            pld[p++] = (byte)((size >> 8));
            pld[p++] = (byte)((size >> 0));

            var result = proto.ExecuteCommand(cmd, pld, out var rawResponse);
            if (result == Err.Ok)
            {
                // The first payload byte is dropped, and only the bytes after it are returned as
                // data.
                bin = new byte[rawResponse.Length - 1];
                Buffer.BlockCopy(rawResponse, 1, bin, 0, rawResponse.Length - 1);
            }

            return result;
        }

        #endregion

        #region "FS"

        /// <summary>
        /// Works like WriteFlashBufferSafe, but with blocks of MaxDataLen (2052) and no padding:
        /// the last block is cut to the remaining length, so 5000 bytes go as 2052, 2052 and 896 at
        /// offset, offset+2052 and offset+4104.
        /// </summary>
        private Err FSWriteFileBufferSafe(uint offset, byte[] bin, Action<int> progress = null)
        {
            var maxDataLen = CommBootProtocol.MaxDataLen;
            if (bin.Length < maxDataLen)
            {
                var err = FSWriteFilegeneric(offset, bin);
                progress?.Invoke(100);
                return err;
            }

            var maxBlockLen = maxDataLen;
            var blockLen = maxBlockLen;
            uint cnt = 0;
            Err err2;

            do
            {
                var bytes = new byte[blockLen];
                Buffer.BlockCopy(bin, (int)cnt, bytes, 0, blockLen);

                err2 = FSWriteFilegeneric(offset + cnt, bytes);
                if (err2 != Err.Ok)
                {
                    break;
                }

                cnt += blockLen;
                if (bin.Length - cnt < blockLen)
                {
                    blockLen = (ushort)(bin.Length - cnt);
                }
                progress?.Invoke((int)(cnt * 100 / bin.Length));
            } while (cnt < bin.Length);

            return err2;

        }
        /// <summary>
        /// The payload is the 4-byte big-endian offset from GetBytes(uint) followed by the data,
        /// always sent as FSWriteFile.
        /// </summary>
        private Err FSWriteFilegeneric(uint offset, byte[] bin)
        {
            var pld = new byte[4 + bin.Length];
            Buffer.BlockCopy(GetBytes(offset), 0, pld, 0, 4);
            Buffer.BlockCopy(bin, 0, pld, 4, bin.Length);

            return proto.ExecuteCommand(CommBootProtocol.CommBootCmds.FSWriteFile, pld, out var rawResponse);
        }
        /// <summary>
        /// Uses the same block splitting as ReadFlashBufferSafe, with FSReadFilegeneric for each
        /// block.
        /// </summary>
        private Err FSReadFileBufferSafe(uint offset, ushort size, out byte[] bin, Action<int> progress = null)
        {
            var maxDataLen = CommBootProtocol.MaxDataLen;

            if (size < maxDataLen)
            {
                var err = FSReadFilegeneric(offset, size, out bin);
                progress?.Invoke(100);

                return err;
            }

            var blockLen = maxDataLen;
            ushort cnt = 0;
            bin = new byte[size];
            Err err2;
            do
            {
                var bytes = new byte[blockLen];
                err2 = FSReadFilegeneric(offset + cnt, blockLen, out bytes);
                if (err2 != Err.Ok)
                {
                    break;
                }

                Buffer.BlockCopy(bytes, 0, bin, cnt, blockLen);
                cnt += blockLen;
                if (bin.Length - cnt < blockLen)
                {
                    blockLen = (ushort)(bin.Length - cnt);
                }
                progress?.Invoke(cnt * 100 / bin.Length);
            } while (cnt < bin.Length);
            return err2;
        }
        /// <summary>
        /// The request carries only the 4-byte offset. The reply payload is returned as a copy,
        /// including its first byte.
        /// </summary>
        private Err FSReadFilegeneric(uint offset, ushort size, out byte[] bin)
        {
            bin = new byte[0];

            var pld = GetBytes(offset);
            var err = proto.ExecuteCommand(CommBootProtocol.CommBootCmds.FSReadFile, pld, out var rawResponse);
            if (err == Err.Ok)
            {
                bin = (byte[])rawResponse.Clone();
            }
            
            return err;
        }
        #endregion

        #region "helpers"

        /// <summary>
        /// Big-endian: 0x12345678 becomes 12 34 56 78.
        /// </summary>
        private byte[] GetBytes(uint num)
        {
            var buf = new byte[4];

            buf[0] = (byte)(num >> 24);
            buf[1] = (byte)(num >> 16);
            buf[2] = (byte)(num >> 8);
            buf[3] = (byte)(num >> 0);

            return buf;
        }
        /// <summary>
        /// Keeps only the low 8 bits of each UTF-16 char and adds no terminator, so the payload
        /// length equals str.Length.
        /// </summary>
        private byte[] GetBytes(string str)
        {
            var buf = new byte[str.Length];
            for (var i = 0; i < str.Length; i++)
            {
                buf[i] = (byte)str[i];
            }
            return buf;
        }
        /// <summary>
        /// Rounds blockSize up to the next multiple of multiply, stepping back one multiple if that
        /// passes maxBlockSize. (904, 2048, 128) gives 1024. (2048, 2048, 128) stays 2048, because
        /// the remainder is 0 and (128 - 0) % 128 is 0.
        /// </summary>
        private ushort NormalizeSize(ushort blockSize, ushort maxBlockSize, ushort multiply)
        {
            var res = blockSize % multiply;
            blockSize += (ushort)((multiply - res) % multiply);
            if (blockSize > maxBlockSize)
            {
                blockSize-= multiply;
            }
            return blockSize;
        }
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Disconnects first, then disposes the protocol, which disconnects and disposes its
        /// channel in turn.
        /// </summary>
        public void Dispose()
        {
            proto.Disconnet();
            proto?.Dispose();
        }
        #endregion
    }

   
}
