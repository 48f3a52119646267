/*
 * Decodes and encodes the fixed binary records exchanged with a device. Each struct constructor
 * walks a byte array with a running offset and reads fields with BitConverter in the host byte
 * order; the GetBytes methods, where present, write the same layout back. DeviceSnapshot ties most
 * of these records together. Its constructor checks a 26-byte header by CRC and signature, then
 * DecodeVersion3 reads a long sequence of sections in a fixed order, each one advancing a single
 * shared offset and checking record counts against the remaining bytes. The decoded memory
 * segments are then searched to pull out the display framebuffer and text for UIInfo, while
 * MemorySectionInfo models a watched address range whose data changes are announced through
 * DataChanged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ObvaVex.Services;
using ObvaVex.Utils;

namespace ObvaVex.Communication.CommMasterTypes
{
    /// <summary>
    /// Fixed 72-byte project record: three version bytes, a type byte, a reserved byte, a
    /// seven-byte build time (hour, minute, second, day, month, two-byte year) and three 20-byte
    /// ASCII strings, so 3+1+1+7+60 = 72.
    /// </summary>
    public struct ProjectUserInfo
    {
        /// <summary>
        /// Callers slice exactly this many bytes before constructing, as DecodeVersion3 does.
        /// </summary>
        public const int ProjectUserInfoSize = 72;
        private const int ProjectUserInfoStringLength = 20;

        public byte VersionMajor;
        public byte VersionMinor;
        public byte VersionBuild;
        public string VersionType;
        public DateTime BuildDate;
        public string AppName;
        public string Author;
        public string Vendor;

        /// <summary>
        /// Reads sequentially with a running offset, so data must hold at least 72 bytes or
        /// BitConverter and Encoding throw.
        /// </summary>
        public ProjectUserInfo(byte[] data)
        {
            int offset = 0;

            VersionMajor = data[offset++];
            VersionMinor = data[offset++];
            VersionBuild = data[offset++];
            // A zero type byte yields an empty string; otherwise that single byte becomes a
            // one-character string.
            VersionType = data[offset] != 0 ? ((char)data[offset]).ToString() : "";
            offset++; //reserved
            // This second increment skips the reserved byte; the first one moved past the type
            // byte.
            offset++;

            byte hour = data[offset++];
            byte minute = data[offset++];
            byte second = data[offset++];
            byte day = data[offset++];
            byte month = data[offset++];
            ushort year = BitConverter.ToUInt16(data, offset);
            offset += 2;

            // DateTime throws for impossible values such as month 0 or day 31 in a 30-day month,
            // so an unset or corrupt build time makes construction fail.
            BuildDate = new DateTime(year, month, day, hour, minute, second);

            // Each name occupies a fixed 20-byte field and NUL padding is trimmed from both ends,
            // so "Demo" followed by 16 zero bytes reads back as "Demo".
            AppName = Encoding.ASCII.GetString(data, offset, ProjectUserInfoStringLength).Trim('\0');
            offset += ProjectUserInfoStringLength;

            Author = Encoding.ASCII.GetString(data, offset, ProjectUserInfoStringLength).Trim('\0');
            offset += ProjectUserInfoStringLength;

            Vendor = Encoding.ASCII.GetString(data, offset, ProjectUserInfoStringLength).Trim('\0');
            offset += ProjectUserInfoStringLength;
        }
    }

    /// <summary>
    /// Eight-byte firmware record holding two 32-bit version values.
    /// </summary>
    public struct FwVer
    {
        public const int FwVerSize = 8;

        public int BootVer;
        public int OsVer;

        /// <summary>
        /// Input shorter than eight bytes is replaced by a zero buffer, so both versions become 0
        /// instead of the read throwing.
        /// </summary>
        public FwVer(byte[] data)
        {
            if (data.Length < 8)
            {
                data = new byte[8];
            }

            int offset = 0;

            // The OS version comes first on the wire and the boot version second, the reverse of
            // the field declaration order.
            OsVer = BitConverter.ToInt32(data, offset);
            offset += 4;

            BootVer = BitConverter.ToInt32(data, offset);
            offset += 4;
        }
    }

    /// <summary>
    /// System error trace decoded from consecutive six-byte entries, each a 32-bit device timestamp
    /// followed by a 16-bit error number, and kept sorted by time.
    /// </summary>
    public struct SysErrLog
    {
        public const int ErrorSize = 6;

        /// <summary>
        /// Keyed by timestamp, so entries iterate in chronological order; each value pairs the
        /// converted Err with the raw number shifted by BaseErrorCodeOffset.
        /// </summary>
        public SortedList<DateTime, KeyValuePair<Err, uint>> SystemErrors;

        public SysErrLog(byte[] data)
        {
            SystemErrors = new SortedList<DateTime, KeyValuePair<Err, uint>>();

            int offset = 0;
            // Integer division drops trailing bytes that do not form a whole entry, and an empty
            // array gives an empty list.
            int syslogcount = data.Length / ErrorSize;
            // in order to avoid errors with same time stamp
            // every time stamp is processed if already present 
            // a ms is added
            for (int i = 0; i < syslogcount; i++)
            {
                // The device time is converted with CommUtils.FromDeviceTime before it is used as
                // the sort key.
                DateTime errorTime = CommUtils.FromDeviceTime(BitConverter.ToUInt32(data, offset));
                offset += 4;

                ushort err = BitConverter.ToUInt16(data, offset);
                offset += 2;

                // An error number of zero is skipped and never enters the list.
                if (err != 0)
                {
                    // The offset code is built from the raw number before the freeze case below
                    // replaces the Err value, so a freeze entry still carries BaseErrorCodeOffset
                    // + 65535.
                    uint errCode = CommErrorCodes.BaseErrorCodeOffset + err;
                    Err LsErr = CommErrorCodes.ConvertTargetErr(err);

                    if (err == 65535) //it means that the sysErr trace has been frozen, time stamp reference is not updated, 100 ms are added
                    {
                        errorTime = errorTime.AddMilliseconds(100);
                        LsErr = Err.Special_SysErrFreezeEnabled;
                    }

                    // SortedList.Add throws on a duplicate key, so a clash is resolved by stepping
                    // forward 1 ms until the key is free; three entries at 12:00:00.000 become
                    // .000, .001 and .002.
                    while (SystemErrors.ContainsKey(errorTime))
                    {
                        errorTime = errorTime.AddMilliseconds(1);
                    }

                    SystemErrors.Add(errorTime, new KeyValuePair<Err, uint>(LsErr, errCode));
                }
            }
        }
    }

    /// <summary>
    /// Seven-byte serial settings record: a 32-bit baud rate followed by one byte each for data
    /// bits, parity and stop bits. The constructor and GetBytes mirror each other through paired
    /// Convert overloads.
    /// </summary>
    public struct MaxSerialSpeedSupportedInfo
    {
        public const int MaxSerialSpeedSupportedInfoSize = 7;

        public Baudrates Baudrate;
        public Bits Bits;
        public Parity Parity;
        public StopBits StopBits;

        public MaxSerialSpeedSupportedInfo(byte[] data)
        {
            int offset = 0;

            // The raw device rate is snapped onto a Baudrates member rather than cast directly.
            Baudrate = ConvertBaudrate(BitConverter.ToUInt32(data, offset));
            offset += 4;

            Bits = ConvertBits(data[offset]);
            offset += 1;

            Parity = ConvertParity(data[offset]);
            offset += 1;

            StopBits = ConvertStopBits(data[offset]);
            offset += 1;
        }

        /// <summary>
        /// Sorts the enum values in ascending order and returns the exact match, or else the first
        /// value above the device rate; a rate above every member yields default(Baudrates). With
        /// members 9600 and 19200, a device rate of 14400 maps to 19200.
        /// </summary>
        private static Baudrates ConvertBaudrate(uint deviceBaudrate)
        {
            Array baudrates = Enum.GetValues(typeof(Baudrates));
            Array.Sort(baudrates);
            foreach (Baudrates baudrate in baudrates)
            {
                uint bps = (uint)baudrate;
                if (bps == deviceBaudrate)
                {
                    return (Baudrates)deviceBaudrate;
                }
                else if (bps > deviceBaudrate)
                {
                    return baudrate;
                }
            }

            return default(Baudrates);
        }

        /// <summary>
        /// Only 7 and 8 are recognised; any other byte falls back to 8 data bits.
        /// </summary>
        private static Bits ConvertBits(byte deviceBits)
        {
            switch (deviceBits)
            {
                case 7: return Bits.Bits_7;
                case 8: return Bits.Bits_8;

                default: return Bits.Bits_8;
            }
        }

        /// <summary>
        /// Unknown parity codes fall through to no parity, the same as code 0.
        /// </summary>
        private static Parity ConvertParity(byte deviceParity)
        {
            switch (deviceParity)
            {
                case 1: return Parity.Odd;
                case 2: return Parity.Even;

                default:
                case 0: return Parity.No;
            }
        }

        /// <summary>
        /// Stop bits travel as 10 for one and 20 for two; any other value is read as one stop bit.
        /// </summary>
        private static StopBits ConvertStopBits(byte deviceStopBits)
        {
            switch (deviceStopBits)
            {
                case 10: return StopBits.Bits_1;
                case 20: return StopBits.Bits_2;

                default: return StopBits.Bits_1;
            }
        }

        /// <summary>
        /// Writes the same seven-byte layout the constructor reads, so a decoded value round-trips
        /// unless a fallback replaced an unrecognised device byte.
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] data = new byte[MaxSerialSpeedSupportedInfoSize];

            int offset = 0;
            // The enum's numeric value is written as the four-byte rate.
            Buffer.BlockCopy(BitConverter.GetBytes(ConvertBaudrate(Baudrate)), 0, data, offset, 4);
            offset += 4;

            data[offset] = ConvertBits(Bits);
            offset++;

            data[offset] = ConvertParity(Parity);
            offset++;

            data[offset] = ConvertStopBits(StopBits);
            offset++;

            return data;
        }

        private static uint ConvertBaudrate(Baudrates ideBaudrate)
        {
            return (uint)ideBaudrate;
        }

        /// <summary>
        /// Any Bits value other than 7 data bits encodes as 8.
        /// </summary>
        private static byte ConvertBits(Bits ideBits)
        {
            switch (ideBits)
            {
                case Bits.Bits_7: return 7;
                case Bits.Bits_8:
                default: return 8;
            }
        }

        private static byte ConvertParity(Parity ideParity)
        {
            switch (ideParity)
            {
                case Parity.Odd: return 1;
                case Parity.Even: return 2;

                default:
                case Parity.No: return 0;
            }
        }

        private static byte ConvertStopBits(StopBits ideStopBits)
        {
            switch (ideStopBits)
            {
                case StopBits.Bits_1: return 10;
                case StopBits.Bits_2: return 20;

                default:
                    return 10;
            }
        }
    }

    /// <summary>
    /// 128-byte OEM record protected by a trailing CRC16. The constructor checks the CRC into
    /// IsValid, and GetBytes recomputes it.
    /// </summary>
    public struct OemInfo : IEquatable<OemInfo>
    {
        /// <summary>
        /// Sums to 16*4 + 16*3 + 4 + 8 + 2 + 2 = 128 bytes; the terms appear in a different order
        /// from the wire layout, which starts with HeaderVersion.
        /// </summary>
        public const int OemInfoSize = OemIDLen + MachineCodeLen + OV_MachineCodeLen + OemIDLen +
                                     OemFieldLen * 3 +
                                     4 /* sizeof production date */ + SpareBytesLen + 2 /* sizeof HeaderVersion */
                                     + 2 /* sizeof Crc */;

        public const int MachineCodeLen = 16;
        public const int OemIDLen = 16;
        public const int OV_MachineCodeLen = 16;
        public const int OemFieldLen = 16; 
        public const int SpareBytesLen = 8;
        /// <summary>
        /// Only header version 1 is decoded; any other value produces an empty, invalid record.
        /// </summary>
        public const int HeaderVersionSupported = 1;

        public ushort HeaderVersion;
        public Guid OemId;
        public string MachineCode;
        public Guid OV_OemID;
        public string OV_MachineCode;
        public DateTime ProductionDate;
        public string OemField1;
        public string OemField2;
        public string OemField3;
        public byte[] SpareBytes;
        public ushort Crc;
        /// <summary>
        /// True only when the stored Crc equals the CRC16 recomputed over the data; an unsupported
        /// header leaves it false.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// data should be exactly OemInfoSize bytes, because the checksum covers everything except
        /// the last two bytes of the array passed in, not a fixed length.
        /// </summary>
        public OemInfo(byte[] data)
        {
            byte[] buffer;
            int offset = 0;

            HeaderVersion = BitConverter.ToUInt16(data, offset);
            offset += 2;

            // An unsupported version fills every field with an empty value so callers can still
            // read the record, and returns before any further bytes are read.
            if (HeaderVersion != HeaderVersionSupported)
            {
                OemId = Guid.Empty;
                MachineCode = string.Empty;
                OV_OemID = Guid.Empty;
                OV_MachineCode = string.Empty;
                ProductionDate = new DateTime();
                OemField1 = string.Empty;
                OemField2 = string.Empty;
                OemField3 = string.Empty;
                SpareBytes = new byte[SpareBytesLen];
                Crc = 0;
                IsValid = false;
                return;
            }

            #region DeviceID

            buffer = new byte[OemIDLen];
            Buffer.BlockCopy(data, offset, buffer, 0, OemIDLen);
            // Guid(byte[]) needs exactly 16 bytes, which is why each identifier is first copied
            // into its own OemIDLen buffer.
            OemId = new Guid(buffer);
            offset += OemIDLen;

            buffer = new byte[MachineCodeLen];
            Buffer.BlockCopy(data, offset, buffer, 0, MachineCodeLen);
            // Fixed 16-byte UTF-8 field whose zero padding is trimmed, so a short code reads back
            // without NULs.
            MachineCode = Encoding.UTF8.GetString(buffer).Trim('\0');
            offset += MachineCodeLen;
            #endregion DeviceID

            #region OeVInfo

            buffer = new byte[OemIDLen];
            Buffer.BlockCopy(data, offset, buffer, 0, OemIDLen);
            OV_OemID = new Guid(buffer);
            offset += OemIDLen;

            buffer = new byte[OV_MachineCodeLen];
            Buffer.BlockCopy(data, offset, buffer, 0, OV_MachineCodeLen);
            OV_MachineCode = Encoding.UTF8.GetString(buffer).Trim('\0');
            offset += OV_MachineCodeLen;

            // The production date is a 32-bit device time converted with CommUtils.FromDeviceTime,
            // the same conversion the snapshot records use.
            uint time = BitConverter.ToUInt32(data, offset);
            ProductionDate = CommUtils.FromDeviceTime(time);
            offset += 4;

            buffer = new byte[OemFieldLen];
            Buffer.BlockCopy(data, offset, buffer, 0, OemFieldLen);
            OemField1 = Encoding.UTF8.GetString(buffer).Trim('\0');
            offset += OemFieldLen;

            // This reuses the 16-byte buffer from the first field; BlockCopy overwrites all 16
            // bytes, so no byte of the previous field is carried over.
            Buffer.BlockCopy(data, offset, buffer, 0, OemFieldLen);
            OemField2 = Encoding.UTF8.GetString(buffer).Trim('\0');
            offset += OemFieldLen;

            Buffer.BlockCopy(data, offset, buffer, 0, OemFieldLen);
            OemField3 = Encoding.UTF8.GetString(buffer).Trim('\0');
            offset += OemFieldLen;

            buffer = new byte[SpareBytesLen];
            Buffer.BlockCopy(data, offset, buffer, 0, SpareBytesLen);
            SpareBytes = (byte[])buffer.Clone();
            offset += SpareBytesLen;

            Crc = BitConverter.ToUInt16(data, offset);
            offset += 2;

            // The checksum covers every byte before the stored CRC; for a 128-byte array that
            // means the first 126 bytes.
            ushort check = new Crc16().ComputeChecksum(data.Slice(0, data.Length - 2));
            IsValid = check == Crc;

            #endregion

        }

        /// <summary>
        /// Serialises in the order the constructor reads, zero-padding each string to its fixed
        /// width. The CRC is computed last over the first 126 bytes, so every field must be written
        /// before it.
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] buffer;
            byte[] data = new byte[OemInfo.OemInfoSize];
            int offset = 0;

            Buffer.BlockCopy(BitConverter.GetBytes(HeaderVersion), 0, data, offset, 2);
            offset += 2;

            Buffer.BlockCopy(OemId.ToByteArray(), 0, data, offset, OemIDLen);
            offset += OemIDLen;

            buffer = new byte[MachineCodeLen];
            // Array.CopyTo throws when the UTF-8 encoding is longer than the 16-byte field, so
            // codes are limited to 16 encoded bytes, fewer if they contain non-ASCII characters.
            Encoding.UTF8.GetBytes(MachineCode).CopyTo(buffer, 0);
            Buffer.BlockCopy(buffer, 0, data, offset, MachineCodeLen);
            offset += MachineCodeLen;

            Buffer.BlockCopy(OV_OemID.ToByteArray(), 0, data, offset, OemIDLen);
            offset += OemIDLen;

            buffer = new byte[OV_MachineCodeLen];
            Encoding.UTF8.GetBytes(OV_MachineCode).CopyTo(buffer, 0);
            Buffer.BlockCopy(buffer, 0, data, offset, OV_MachineCodeLen);
            offset += OV_MachineCodeLen;

            // ProductionDate is turned back into the 32-bit device time that the constructor
            // reads.
            buffer = BitConverter.GetBytes(CommUtils.ToDeviceTime(ProductionDate));
            Buffer.BlockCopy(buffer, 0, data, offset, 4); //time_t size - 32bit
            offset += 4;

            buffer = new byte[OemFieldLen];
            Encoding.UTF8.GetBytes(OemField1).CopyTo(buffer, 0);
            Buffer.BlockCopy(buffer, 0, data, offset, OemFieldLen);
            offset += OemFieldLen;

            buffer = new byte[OemFieldLen];
            Encoding.UTF8.GetBytes(OemField2).CopyTo(buffer, 0);
            Buffer.BlockCopy(buffer, 0, data, offset, OemFieldLen);
            offset += OemFieldLen;

            buffer = new byte[OemFieldLen];
            Encoding.UTF8.GetBytes(OemField3).CopyTo(buffer, 0);
            Buffer.BlockCopy(buffer, 0, data, offset, OemFieldLen);
            offset += OemFieldLen;

            // SpareBytes must hold at least SpareBytesLen bytes or BlockCopy throws; a record from
            // the unsupported-version path already holds 8 zeros.
            Buffer.BlockCopy(SpareBytes, 0, data, offset, SpareBytesLen);
            offset += SpareBytesLen;

            ushort crc = new Crc16().ComputeChecksum(data.Slice(0, data.Length - 2));
            Buffer.BlockCopy(BitConverter.GetBytes(crc), 0, data, offset, 2);
            offset += 2;

            return data;
        }

        /// <summary>
        /// Compares only the identity and content fields; HeaderVersion, SpareBytes, Crc and
        /// IsValid are ignored, and two dates count as equal when they map to the same device time
        /// value.
        /// </summary>
        public bool Equals(OemInfo other)
        {
            return OemId == other.OemId &&
                MachineCode == other.MachineCode &&
                OV_OemID == other.OV_OemID &&
                OV_MachineCode == other.OV_MachineCode &&
                CommUtils.ToDeviceTime(ProductionDate) == CommUtils.ToDeviceTime(other.ProductionDate) &&
                OemField1 == other.OemField1 &&
                OemField2 == other.OemField2 &&
                OemField3 == other.OemField3;
        }
    }

    /// <summary>
    /// Sixteen-byte last-error record. Device time, error code, POU offset and POU id fill 4+4+4+2
    /// = 14 bytes, and the two bytes after PouId are never read.
    /// </summary>
    public struct LastErrorInfo : IEquatable<LastErrorInfo>
    {
        public const int LastErrorInfoSize = 16;

        public DateTime Time;
        public int Errorcode;
        public uint PouOffset;
        public ushort PouId;

        public LastErrorInfo(byte[] data)
        {
            int offset = 0;

            //Time
            Time = CommUtils.FromDeviceTime(BitConverter.ToUInt32(data, offset));
            offset += 4;

            //Errorcode
            Errorcode = BitConverter.ToInt32(data, offset);
            offset += 4;

            //PouOffset;
            PouOffset = BitConverter.ToUInt32(data, offset);
            offset += 4;

            //PouId;
            PouId = BitConverter.ToUInt16(data, offset);
        }

        /// <summary>
        /// Writes the fields in the constructor's order into a zeroed 16-byte array, so the two
        /// bytes after PouId stay 0.
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] data = new byte[LastErrorInfoSize];
            int offset = 0;

            //Time
            Buffer.BlockCopy(BitConverter.GetBytes(CommUtils.ToDeviceTime(Time)), 0, data, offset, 4);
            offset += 4;

            //Errorcode
            Buffer.BlockCopy(BitConverter.GetBytes(Errorcode), 0, data, offset, 4);
            offset += 4;

            //PouOffset;
            Buffer.BlockCopy(BitConverter.GetBytes(PouOffset), 0, data, offset, 4);
            offset += 4;

            //PouId;
            Buffer.BlockCopy(BitConverter.GetBytes(PouId), 0, data, offset, 2);

            return data;
        }

        /// <summary>
        /// Compares Time as a full DateTime, unlike OemInfo, which compares its date through device
        /// time.
        /// </summary>
        public bool Equals(LastErrorInfo other)
        {
            return Time == other.Time &&
                Errorcode == other.Errorcode &&
                PouOffset == other.PouOffset &&
                PouId == other.PouId;
        }
    }

    /// <summary>
    /// Parsed device snapshot. After construction, Valid says whether decoding succeeded and Error
    /// describes any failure; the other fields are filled only as decoding progresses, so an
    /// exception can leave them partly set.
    /// </summary>
    public class DeviceSnapshot
    {
        /// <summary>
        /// Compared with the eight ASCII bytes at the start of the header.
        /// </summary>
        public const string SnapshotSignature = "Snapshot";

        /// <summary>
        /// One memory region from the snapshot, holding its start address, size and bytes, taken
        /// either from the snapshot itself or from the compiled binary.
        /// </summary>
        public struct MemorySegmentInfo
        {
            public MemorySegmentCode Type;
            public ushort Code;
            public uint Address;
            public uint Size;
            public byte[] Dump;

            public MemorySegmentInfo(ushort code, uint address, uint size, byte[] dump)
            {
                // The raw code is kept next to the enum cast, because a code outside
                // MemorySegmentCode still casts and then prints only as a number.
                Type = (MemorySegmentCode)code;
                Code = code;
                Address = address;
                Size = size;
                Dump = dump;
            }

            /// <summary>
            /// The address prints in hex and the size in decimal.
            /// </summary>
            public override string ToString()
            {
                return
                    string.Format("MemorySegment {0} Code:{1} Address:{2:x} Size:{3}",
                    Type.ToString(),
                    Code,
                    Address,
                    Size);
            }
        }

        /// <summary>
        /// Six-byte entry: a 16-bit POU id followed by a 32-bit hit count.
        /// </summary>
        public struct BreakPointsHitCounter
        {
            public const int BreakPointsHitCounterSize = 6;

            public ushort PouId;
            public uint HitCounter;

            public BreakPointsHitCounter(byte[] data)
            {
                int offset = 0;

                PouId = BitConverter.ToUInt16(data, offset);
                offset += 2;

                HitCounter = BitConverter.ToUInt32(data, offset);
                offset += 4;
            }
        }

        /// <summary>
        /// Twenty-six-byte header: an eight-byte signature, version, device timestamp, ID, header
        /// size, payload size and a CRC16 over the first 24 bytes.
        /// </summary>
        public struct SnapshotHeader
        {
            public const int SnapshotHeaderSize = 26;
            public const int SnapshotHeaderSignatureSize = 8;

            public string Signature;
            public ushort Version;
            public DateTime TimeStamp;
            public uint ID;
            public ushort HeaderSize;
            public uint PayloadSize;
            public ushort CrcHeader;

            /// <summary>
            /// Only decodes the fields; the signature and CRC checks happen in the DeviceSnapshot
            /// constructor.
            /// </summary>
            public SnapshotHeader(byte[] data)
            {
                int offset = 0;

                Signature = Encoding.ASCII.GetString(data.Slice(0, SnapshotHeaderSignatureSize));
                offset += SnapshotHeaderSignatureSize;

                Version = BitConverter.ToUInt16(data, offset);
                offset += 2;

                TimeStamp = CommUtils.FromDeviceTime(BitConverter.ToUInt32(data, offset));
                offset += 4;

                ID = BitConverter.ToUInt32(data, offset);
                offset += 4;

                HeaderSize = BitConverter.ToUInt16(data, offset);
                offset += 2;

                PayloadSize = BitConverter.ToUInt32(data, offset);
                offset += 4;

                CrcHeader = BitConverter.ToUInt16(data, offset);
                offset += 2;
            }
        }

        /// <summary>
        /// Display state captured in the snapshot: raw framebuffer bytes, text area size, text,
        /// cursor position and font.
        /// </summary>
        public class UIInfo
        {
            /// <summary>
            /// The buffer data.
            /// </summary>
            public byte[] Buffer;

            /// <summary>
            /// The char area width (be carefully to the framebuffer size)
            /// </summary>
            public int Width;

            /// <summary>
            /// The char area height (be carefully to the framebuffer size)
            /// </summary>
            public int Heigth;

            /// <summary>
            /// The text on the display.
            /// </summary>
            public string Text;

            /// <summary>
            /// The text cursor row position, -1 if the cursor is not visible.
            /// </summary>
            public int CursorRow;

            /// <summary>
            /// The text cursor column position, -1 if the cursor is not visible.
            /// </summary>
            public int CursorCol;

            /// <summary>
            /// The font used by the display renderer
            /// </summary>
            public string FontName;

            /// <summary>
            /// Creates a new instance of the UI information container.
            /// </summary>
            public UIInfo(byte[] buffer, int width, int height, string text, int row, int col, byte fontId)
            {
                // Row and column arrive as 16-bit values where 65535 marks a hidden cursor; both
                // are mapped to -1 here.
                Text = text;
                CursorRow = row == ushort.MaxValue ? -1 : row;
                CursorCol = col == ushort.MaxValue ? -1 : col;
                FontName = GetFontName(fontId);

                Buffer = buffer;
                Width = width;
                Heigth = height;
            }

            /// <summary>
            /// Gets the font name according to his id.
            /// </summary>
            private string GetFontName(byte fontId)
            {
                // Ids 0 to 2 select a known font name; any other id yields null.
                switch (fontId)
                {
                    case 0: return "PRIBERO_TERM_STD";
                    case 1: return "PRIBERO_TERM_INT";
                    case 2: return "PRIBERO_TERM_EAST";
                    default: return null;
                }
            }

            /// <summary>
            /// Converts a dump-based framebuffer to an IecImage.
            /// </summary>
            /// <param name="data">Raw data</param>
            /// <param name="width"> Width of the image in pixel</param>
            /// <param name="height">Height of the image in pixel</param>
            /// <returns>Returns an Iec image representing thhe frambuffer</returns>
            public static IImage GetImage(byte[] data, int width, int height)
            {
                // The image is created before any check, so a size mismatch still returns a blank
                // image of the requested size.
                IImage image = IoC.Instance.Resolve<IResourceService>().CreateImage(width, height);
                // Each byte carries eight pixels, so the buffer must supply exactly width*height
                // bits; a 128x64 display needs 1024 bytes.
                if (width * height != data.Length * 8) return image; //something wrong, return the empty image.
                try
                {
                    for (int i = 0; i < data.Length; i++)
                    {
                        for (int j = 0; j < 8; j++)
                        {
                            // Bit j, least significant first, is pixel row j within the byte's
                            // eight-row band.
                            byte bitmask = (byte)(1 << (j % 8));

                            // Bytes run across the width, one column each, then wrap to the next
                            // eight-row band: with width 128, byte 130 is column 2 of rows 8 to
                            // 15.
                            int y = (((i / width) * 8) + j);
                            int x = (i % width);
                            // A set bit draws black and a clear bit draws white.
                            image.SetPixel(
                                x,
                                y,
                                (data[i] & bitmask) > 0 ? Color.Black : Color.White);
                        }
                    }
                }
                catch (Exception) { }
                // Exceptions while drawing are swallowed, so the image may come back partly drawn.
                return image;
            }

        }

        /// <summary>
        /// Copied from the header only when version 3 decoding succeeds.
        /// </summary>
        public ushort Version;
        public DateTime TimeStamp;

        public int SnapshotID;
        public bool Valid;
        public string Error;

        public DevID DeviceID;
        public DevVer DeviceVer;
        public DevFlags DeviceFlags;
        public DevInfo DeviceInfo;
        public ProjectInfo Project;
        public ProjectUserInfo ProjectUser;
        public TaskInfoEx[] Tasks;
        /// <summary>
        /// Read as a count followed by that many 32-bit addresses, right after the tasks.
        /// </summary>
        public uint[] PouAddresses;

        public PouProfile[] ProfilingPous;
        public ProfilingMode ProfilingMode;
        public BreakPointsHitCounter[] BreakPointsHitCounters;
        /// <summary>
        /// One array per task: index 0 is the current context, followed by the saved contexts
        /// stored after it.
        /// </summary>
        public TaskContext[][] TaskContexts;
        public MemorySegmentInfo[] MemorySegments;
        public UIInfo UI;

        public SysErrLog SysErrLog;
        public CommissioningCrcInfo CommissioningInfo;

        /// <summary>
        /// bin is the snapshot contents; compiledBinary may be null, in which case segments stored
        /// by reference to the binary get empty dumps. Any exception during decoding is caught,
        /// logged and reported as SnapShot_Invalid rather than propagated.
        /// </summary>
        public DeviceSnapshot(byte[] bin, byte[] compiledBinary)
        {
            try
            {
                int offset = 0;
                SnapshotHeader header = new SnapshotHeader(bin);
                // Sections start after the HeaderSize stored in the header itself, not after the
                // 26-byte struct size.
                offset += header.HeaderSize;

                // The CRC covers the first 24 header bytes, everything before CrcHeader; both it
                // and the signature must match before the version is looked at.
                if (new Crc16().ComputeChecksum(bin.Slice(0, 24)) == header.CrcHeader && header.Signature == DeviceSnapshot.SnapshotSignature)
                {
                    // Only version 3 has a decoder; other versions set
                    // SnapShot_UnsupportedVersion.
                    if (header.Version == 3)
                    {
                        Version = header.Version;
                        TimeStamp = header.TimeStamp;

                        DecodeVersion3(bin, compiledBinary, ref offset);

                        Valid = true;
                        Error = null;
                    }
                    else
                    {
                        Valid = false;
                        Error = CommErr.GetErrDescr(Err.SnapShot_UnsupportedVersion);
                    }
                }
                else
                {
                    Valid = false;
                    Error = CommErr.GetErrDescr(Err.SnapShot_UnmatchedSignature);
                }
            }
            catch (Exception ex)
            {
                Valid = false;
                Error = CommErr.GetErrDescr(Err.SnapShot_Invalid);
                IoC.Instance.Resolve<ILoggerService>().Initialize(this).Error("DeviceSnapshot creation failed", ex);
            }
        }

        /// <summary>
        /// Returns the first segment that wholly contains [address, address+size), using ulong sums
        /// so a range near the 32-bit limit cannot wrap. For a segment at 0x1000 of size 0x100, a
        /// request at 0x10F0 for 0x20 bytes ends at 0x1110 and is rejected; null means no segment
        /// fits.
        /// </summary>
        public MemorySegmentInfo? GetMemorySegment(uint address, uint size)
        {
            foreach (var memorySegment in MemorySegments)
            {
                if (address >= memorySegment.Address && ((ulong)address + size) <= ((ulong)memorySegment.Address + memorySegment.Size))
                {
                    return memorySegment;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the compiled binary only when a name is given and the file exists, then parses the
        /// snapshot. A missing snapshot file or a thrown exception yields null instead of an
        /// invalid instance.
        /// </summary>
        public static DeviceSnapshot FromFile(string snapShotFilename, string binaryFilename = null)
        {
            byte[] binBuf = null;
            if (!string.IsNullOrEmpty(binaryFilename) && System.IO.File.Exists(binaryFilename))
            {
                binBuf = System.IO.File.ReadAllBytes(binaryFilename);
            }

            DeviceSnapshot shot = null;
            if (System.IO.File.Exists(snapShotFilename))
            {
                try { shot = new DeviceSnapshot(System.IO.File.ReadAllBytes(snapShotFilename), binBuf); }
                catch { }
            }
            return shot;
        }

        /// <summary>
        /// Guards every variable-length section: it throws InvalidDataException when count is
        /// negative, offset lies outside the array, or count items of itemSize bytes would run past
        /// the end. Because count is long, count*itemSize cannot overflow; with 100 bytes, offset
        /// 90, count 3 and itemSize 4, 12 &gt; 10 throws.
        /// </summary>
        private static int CheckedCount(byte[] bin, int offset, long count, int itemSize)
        {
            if (count < 0 || offset < 0 || offset > bin.Length || count * itemSize > bin.Length - offset)
            {
                throw new System.IO.InvalidDataException("Snapshot record count exceeds the available data");
            }
            return (int)count;
        }

        /// <summary>
        /// Reads the sections in wire order, moving offSetData past each one, so reordering any
        /// read shifts every later section. Out-of-range reads throw, and the constructor turns
        /// that into an invalid snapshot.
        /// </summary>
        private void DecodeVersion3(byte[] bin, byte[] compiledBinary, ref int offSetData)
        {
            //DeviceID
            this.DeviceID = new DevID(bin.Slice(offSetData, DevID.DevIDSize));
            offSetData += DevID.DevIDSize;

            //Device Version
            this.DeviceVer = new DevVer(bin.Slice(offSetData, DevVer.DevVerSize));
            offSetData += DevVer.DevVerSize;

            //Device Flags
            this.DeviceFlags = (DevFlags)BitConverter.ToUInt32(bin, offSetData);
            // The flags are a raw 32-bit value cast to DevFlags without checking.
            offSetData += 4;

            //Device Info
            this.DeviceInfo = new DevInfo(bin.Slice(offSetData, DevInfo.DevInfoSize));
            offSetData += DevInfo.DevInfoSize;

            this.Project = new ProjectInfo(bin.Slice(offSetData, ProjectInfo.ProjectInfoSize));
            offSetData += ProjectInfo.ProjectInfoSize;

            this.ProjectUser = new ProjectUserInfo(bin.Slice(offSetData, ProjectUserInfo.ProjectUserInfoSize));
            offSetData += ProjectUserInfo.ProjectUserInfoSize;

            // Each counted section is a count followed by fixed-size records; CheckedCount
            // confirms the records fit before the array is allocated.
            ushort tasksCount = BitConverter.ToUInt16(bin, offSetData);
            offSetData += 2;
            this.Tasks = new TaskInfoEx[CheckedCount(bin, offSetData, tasksCount, TaskInfoEx.TaskInfoSize)];
            for (int i = 0; i < this.Tasks.Length; i++)
            {
                // Each task receives its position i along with its slice.
                this.Tasks[i] = new TaskInfoEx(i, bin.Slice(offSetData, TaskInfoEx.TaskInfoSize));
                offSetData += TaskInfoEx.TaskInfoSize;
            }

            // Signed 32-bit count; CheckedCount rejects a negative value.
            int pouCount = BitConverter.ToInt32(bin, offSetData);
            offSetData += 4;
            this.PouAddresses = new uint[CheckedCount(bin, offSetData, pouCount, 4)];
            for (int i = 0; i < pouCount; i++)
            {
                PouAddresses[i] = BitConverter.ToUInt32(bin, offSetData);
                offSetData += 4;
            }

            //Decode MemorySegments
            ushort celleCount = BitConverter.ToUInt16(bin, offSetData);
            offSetData += 2;
            this.MemorySegments = new MemorySegmentInfo[CheckedCount(bin, offSetData, celleCount, 12)];
            for (int i = 0; i < celleCount; i++)
            {
                ushort code = BitConverter.ToUInt16(bin, offSetData);
                offSetData += 2;
                uint adress = BitConverter.ToUInt32(bin, offSetData);
                offSetData += 4;
                uint size = BitConverter.ToUInt32(bin, offSetData);
                offSetData += 4;

                MemoryLocation location = (MemoryLocation)BitConverter.ToUInt16(bin, offSetData);
                offSetData += 2;
                byte[] dump;
                // Dump means the bytes follow inline. Binary, or any unknown location, means a
                // 4-byte address into compiledBinary follows instead.
                switch (location)
                {
                    case MemoryLocation.Dump:
                        // For an inline dump, size is checked against the remaining snapshot bytes
                        // before slicing.
                        dump = bin.Slice(offSetData, CheckedCount(bin, offSetData, size, 1));
                        offSetData += (int)size;
                        break;

                    case MemoryLocation.Binary:
                    default:
                        dump = new byte[0];
                        //address pointed on ide binary
                        uint binAddr = BitConverter.ToUInt32(bin, offSetData);
                        offSetData += 4;

                        if (compiledBinary != null)
                        {
                            // The referenced range must lie inside compiledBinary; long arithmetic
                            // keeps binAddr + size from wrapping.
                            if ((long)binAddr + size > compiledBinary.Length)
                            {
                                throw new System.IO.InvalidDataException("Snapshot segment exceeds the binary data");
                            }
                            dump = compiledBinary.Slice((int)binAddr, (int)size);
                        }
                        else
                        {
                            dump = new byte[0];
                        }
                        break;
                }

                this.MemorySegments[i] = new MemorySegmentInfo(code, adress, size, dump);
            }

            // The profiling mode byte is present only when at least one POU profile follows.
            int profileCount = BitConverter.ToInt32(bin, offSetData);
            offSetData += 4;
            if (profileCount > 0)
            {
                this.ProfilingMode = (ProfilingMode)bin[offSetData];
                offSetData += 1;
            }

            // Checked after the mode byte has been consumed, so the bounds test starts at the
            // first profile.
            var pous = new PouProfile[CheckedCount(bin, offSetData, profileCount, PouProfile.PouProfileSize)];
            for (int i = 0; i < profileCount; i++)
            {
                pous[i] = new PouProfile(bin.Slice(offSetData, PouProfile.PouProfileSize));
                offSetData += PouProfile.PouProfileSize;
            }
            this.ProfilingPous = pous;

            //Breakpoints
            ushort breakpointCount = BitConverter.ToUInt16(bin, offSetData);
            offSetData += 2;
            BreakPointsHitCounters = new BreakPointsHitCounter[CheckedCount(bin, offSetData, breakpointCount, BreakPointsHitCounter.BreakPointsHitCounterSize)];
            for (int i = 0; i < breakpointCount; i++)
            {
                BreakPointsHitCounters[i] = new BreakPointsHitCounter(bin.Slice(offSetData, BreakPointsHitCounter.BreakPointsHitCounterSize));
                offSetData += BreakPointsHitCounter.BreakPointsHitCounterSize;
            }

            //TaskContext
            ushort taskCount = BitConverter.ToUInt16(bin, offSetData);
            offSetData += 2;
            TaskContexts = new TaskContext[CheckedCount(bin, offSetData, taskCount, 28)][];
            for (int i = 0; i < taskCount; i++)
            {
                // Each task's current context comes first, before its count of saved contexts.
                TaskContext top = new TaskContext(bin.Slice(offSetData, TaskContext.TaskContextSize));
                offSetData += TaskContext.TaskContextSize;

                // Number of saved contexts that follow the current one for this task.
                int backupCount = BitConverter.ToInt32(bin, offSetData);
                offSetData += 4;

                //toal numer of savedcontext;
                backupCount = CheckedCount(bin, offSetData, backupCount, TaskContext.TaskContextSize) + 1;
                TaskContext[] taskcontext = new TaskContext[backupCount];

                taskcontext[0] = top;

                for (int j = 1; j < backupCount; j++)
                {
                    taskcontext[j] = new TaskContext(bin.Slice(offSetData, TaskContext.TaskContextSize));
                    offSetData += TaskContext.TaskContextSize;
                }

                TaskContexts[i] = taskcontext;

            }

            // A non-zero 16-bit flag means a UI section follows; otherwise UI stays null.
            bool IoFmwBuild2_AndUi = BitConverter.ToUInt16(bin, offSetData) > 0;
            offSetData += 2;

            if (IoFmwBuild2_AndUi)
            {
                uint width = BitConverter.ToUInt32(bin, offSetData);
                offSetData += 4;
                uint height = BitConverter.ToUInt32(bin, offSetData);
                offSetData += 4;
                uint dispStart = BitConverter.ToUInt32(bin, offSetData);
                offSetData += 4;
                uint dispSize = BitConverter.ToUInt32(bin, offSetData);
                offSetData += 4;
                uint txtStart = BitConverter.ToUInt32(bin, offSetData);
                offSetData += 4;
                uint txtSize = BitConverter.ToUInt32(bin, offSetData);
                offSetData += 4;
                ushort row = BitConverter.ToUInt16(bin, offSetData);
                offSetData += 2;
                ushort col = BitConverter.ToUInt16(bin, offSetData);
                offSetData += 2;
                byte fontId = bin[offSetData];
                offSetData += 1;
                byte[] dispBuffer = new byte[0];
                // Framebuffer and text are located inside the decoded memory segments by address,
                // so a range that is not wholly inside one segment leaves an empty buffer or empty
                // text.
                var ms = this.GetMemorySegment(dispStart, dispSize);
                if (ms != null)
                {
                    // The start address becomes an offset into the segment's dump; dispStart
                    // 0x2040 in a segment at 0x2000 reads from dump index 0x40.
                    dispBuffer = ms.Value.Dump.Slice((int)(dispStart - ms.Value.Address), (int)dispSize);
                }
                string buffText = "";
                ms = this.GetMemorySegment(txtStart, txtSize);
                if (ms != null)
                {
                    buffText = System.Text.Encoding.ASCII.GetString(ms.Value.Dump, (int)(txtStart - ms.Value.Address), (int)txtSize);
                }

                this.UI = new UIInfo(dispBuffer, (int)width, (int)height, buffText, row, col, fontId);

            }

            ushort sysErrCount = BitConverter.ToUInt16(bin, offSetData);
            offSetData += 2;

            // Six bytes per entry; a 16-bit count times 6 stays well within int.
            int entryCount = sysErrCount * SysErrLog.ErrorSize;
            byte[] sysErr = bin.Slice(offSetData, CheckedCount(bin, offSetData, entryCount, 1));
            offSetData += entryCount;
            this.SysErrLog = new SysErrLog(sysErr);

            // Commissioning CRC info is the last fixed-size section read.
            this.CommissioningInfo = new CommissioningCrcInfo(bin.Slice(offSetData, CommissioningCrcInfo.CommissioningCrcInfoSize));
            offSetData += CommissioningCrcInfo.CommissioningCrcInfoSize;
        }

        public enum MemoryLocation
        {
            Binary = 0x01,    //memory data on binary file (shall be added for IDE use); it contains : Segment type (2B), Segment data size (4 bytes), address (4 bytes)
            Dump = 0x02,    //memory data present in the file
        }

        public enum MemorySegmentCode
        {
            Global,
            Retain,
            Persistent,
            Input,
            Output,
            Memory,
            Pou,
            Constant,
            Local,
            Member
        }
    }

    /// <summary>
    /// Event data carrying the address, new bytes and timestamp of a memory section update.
    /// </summary>
    public class MemorySectionChangedArgs : EventArgs
    {
        public uint Address { get; protected set; }
        public byte[] Data { get; private set; }
        public DateTime Time { get; private set; }
        public MemorySectionChangedArgs(uint address, byte[] data, DateTime time)
        {
            this.Address = address;
            this.Data = data;
            this.Time = time;
        }
    }

    /// <summary>
    /// Watched range of device memory identified by address, size and mask; SetValue stores new
    /// bytes and notifies DataChanged subscribers.
    /// </summary>
    public class MemorySectionInfo : IComparable<MemorySectionInfo>
    {
        public event EventHandler<MemorySectionChangedArgs> DataChanged;
        /// <summary>
        /// Raises DataChanged only when at least one handler is attached.
        /// </summary>
        protected void OnDataChanged(uint address, byte[] data, DateTime time)
        {
            if (DataChanged != null) { DataChanged(this, new MemorySectionChangedArgs(address, data, time)); }
        }

        /// <summary>
        /// In PLC memory address when navigated to this address.
        /// </summary>
        public uint Address { get; protected set; }

        /// <summary>
        /// Verifies if this memory section requires a mask in order to display it correctly.
        /// </summary>
        public bool HasMask { get { return Mask != DefaultMask; } }

        /// <summary>
        /// Gets the mask when navigated to this address.
        /// </summary>
        public byte Mask { get; protected set; }

        /// <summary>
        /// Gets/sets a friendly name for this memory section
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Amount of bytes shown.
        /// </summary>
        public uint Size { get; protected set; }

        /// <summary> 
        /// Timestamp of last value of data (option)
        /// when null  it isnt set 
        /// </summary> 
        public DateTime Time { get; protected set; }

        /// <summary>
        /// Read Only property with data.
        /// </summary>
        public virtual byte[] Data { get; protected set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public MemorySectionInfo(uint address, byte[] data, byte mask = DefaultMask)
            : this(address, (uint)data.Length, mask)
        {
            // Size was already taken from data.Length through the other constructor before Data is
            // stored.
            this.Data = data;
        }

        /// <summary>
        /// Without data, Data stays null and Time stays at its default until SetValue is called.
        /// </summary>
        public MemorySectionInfo(uint address, uint size, byte mask = DefaultMask)
        {
            this.Address = address;
            this.Size = size;
            this.Mask = mask;
        }

        /// <summary>
        /// Compares 2 instances of MemorySectionInfo.
        /// </summary>
        public int CompareTo(MemorySectionInfo other)
        {
            // Orders by address, then size, then mask, so sorted sections group by start address
            // with shorter ranges first.
            if (this.Address < other.Address) return -1;
            if (this.Address > other.Address) return 1;

            if (this.Size < other.Size) return -1;
            if (this.Size > other.Size) return 1;

            if (this.Mask < other.Mask) return -1;
            if (this.Mask > other.Mask) return 1;

            return 0;
        }

        public override string ToString()
        {
            return string.Format("@{0} size: {1} mask: 0x{2} name: '{3}'", this.Address, this.Size, Mask.ToString("X"), Name);
        }

        /// <summary>
        /// Returns true if this mem sec mathes.
        /// </summary>
        public bool Match(uint address, uint size, byte mask)
        {
            // Exact match on the same three keys that CompareTo orders by; Name plays no part.
            return (this.Address == address && this.Size == size && this.Mask == mask);
        }

        /// <summary>
        /// Replaces Data and Time and then raises DataChanged with this section's address; an
        /// override skips the notification unless it calls the base method.
        /// </summary>
        public virtual void SetValue(byte[] data, DateTime time)
        {
            this.Data = data;
            this.Time = time;
            OnDataChanged(this.Address, data, time);
        }

        /// <summary>
        /// 0xff means no masking; HasMask is true for any other value.
        /// </summary>
        public const byte DefaultMask = 0xff;
    }

    /// <summary>
    /// Address and size of a memory range, two 32-bit values totalling eight bytes.
    /// </summary>
    public struct MemorySectionRaw
    {
        public const int MemorySectionRawSize = 8;

        public uint Address;
        public uint Size;

        public MemorySectionRaw(uint address, uint size)
        {
            Address = address;
            Size = size;
        }
    }
}
