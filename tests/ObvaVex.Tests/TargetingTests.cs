using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ObvaVex.Compression;
using ObvaVex.Services;
using ObvaVex.Targeting;
using ObvaVex.Targeting.DataLogs;
using ObvaVex.Targeting.DataLogs.Utils;
using ObvaVex.Targeting.Resources;
using ObvaVex.Utils;
using Xunit;
using Zalmerio.CCFile;

namespace ObvaVex.Tests
{
    [Collection("IoC")]
    public class TargetingTests
    {
        private const ulong Uuid = 0x0102030405060708;
        private const uint Base = 40;
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1);
        private static readonly DateTime Start = new DateTime(2024, 5, 6, 7, 0, 0);
        private static readonly uint T0 = (uint)(Start - Epoch).TotalSeconds;

        private const string CiXml =
            "<CI V=\"1.0\"><I N=\"Plant\" G=\"6f9619ff-8b86-d011-b42d-00c04fc964ff\" C=\"7\" V=\"1.2\" />" +
            "<PS><P N=\"Temp\" T=\"13\" /><P N=\"Pump\" /><P N=\"Count\" T=\"7\" /><P N=\"Setpoint\" T=\"13\" /></PS>" +
            "<LS><L N=\"Trend\" T=\"Log\" I=\"1\"><PS><P N=\"Temp\" O=\"0\" F=\"0.1\" I=\"-5\" /><P N=\"Pump\" O=\"2\" B=\"3\" />" +
            "<P N=\"Count\" O=\"4\" /></PS></L>" +
            "<L N=\"Events\" T=\"Log\" I=\"2\"><PS><P N=\"Setpoint\" O=\"0\" /></PS></L></LS></CI>";

        private static byte[] WithCrc(byte[] block)
        {
            var crc = new Crc16().ComputeChecksum(block.Take(block.Length - 2).ToArray(), 0);
            BitConverter.GetBytes(crc).CopyTo(block, block.Length - 2);
            return block;
        }

        private static void Put(byte[] target, int offset, params uint[] values)
        {
            for (var i = 0; i < values.Length; i++)
                BitConverter.GetBytes(values[i]).CopyTo(target, offset + 4 * i);
        }

        // Log header: UUID, kind, version, length, ID, capacity, record length, current count,
        // then last index (Event, Periodic) and sample time, start, last time (Periodic); CRC last.
        private static byte[] LogHeader(LogKind kind, int length, ushort id, uint samples, uint sampleLength, uint current,
            params uint[] rest)
        {
            var header = new byte[length];
            BitConverter.GetBytes(Uuid).CopyTo(header, 0);
            header[8] = (byte)kind;
            header[9] = 1;
            BitConverter.GetBytes((ushort)length).CopyTo(header, 10);
            BitConverter.GetBytes(id).CopyTo(header, 12);
            Put(header, 14, samples, sampleLength, current);
            Put(header, 26, rest);
            return WithCrc(header);
        }

        private static byte[] Record(short temp, bool pump, int count)
        {
            var record = new byte[8];
            BitConverter.GetBytes(temp).CopyTo(record, 0);
            record[2] = (byte)(pump ? 0x08 : 0xF7);
            BitConverter.GetBytes(count).CopyTo(record, 4);
            return record;
        }

        private static byte[] LogArea()
        {
            var area = new List<byte>(Enumerable.Repeat((byte)0xEE, (int)Base));
            var generic = new byte[16];
            generic[0] = 1;
            BitConverter.GetBytes((ushort)16).CopyTo(generic, 1);
            BitConverter.GetBytes((ushort)3).CopyTo(generic, 3);
            area.AddRange(WithCrc(generic));

            // Periodic: 4 records of 8 bytes, full and wrapped after record 1; record 2 taken powered off
            area.AddRange(LogHeader(LogKind.Periodic, 48, 1, 4, 8, 4, 1, 60, T0, T0 + 60));
            area.Add(0x0B);
            area.AddRange(Record(265, true, 100).Concat(Record(275, false, 101))
                .Concat(Record(999, true, 7)).Concat(Record(255, true, 99)));

            // Event: capacity 3, two records, timestamps out of order
            area.AddRange(LogHeader(LogKind.Event, 36, 2, 3, 4, 2, 1));
            var timestamps = new byte[12];
            Put(timestamps, 0, T0 + 30, T0 + 10);
            area.AddRange(timestamps);
            area.AddRange(BitConverter.GetBytes(18.5f).Concat(BitConverter.GetBytes(19.25f)).Concat(new byte[4]));

            // Alarm: two records of ID, event type, timestamp, Var1, Var2
            area.AddRange(LogHeader(LogKind.Alarm, 32, 3, 2, 16, 2));
            var alarms = new byte[32];
            BitConverter.GetBytes((ushort)7).CopyTo(alarms, 0);
            BitConverter.GetBytes((ushort)1).CopyTo(alarms, 2);
            Put(alarms, 4, T0 + 5, 0x04030201, 0x08070605);
            BitConverter.GetBytes((ushort)9).CopyTo(alarms, 16);
            Put(alarms, 20, T0 + 6);
            area.AddRange(alarms);
            return area.ToArray();
        }

        private static ReadLogData Reader(byte[] memory) => (uint offset, uint size, out byte[] data) =>
        {
            data = memory.Skip((int)offset).Take((int)size).ToArray();
            return null;
        };

        private static DeviceLogs Retrieve(byte[] memory, string ciXml, out string error)
        {
            IoC.Reset();
            var logs = new DeviceLogs(CommissioningInfo.Load(Encoding.UTF8.GetBytes(ciXml)), Start.AddHours(1));
            error = logs.RetrieveLogs(Reader(memory), Base, false, 0, null);
            return logs;
        }

        private static string Stamp(uint seconds) => Epoch.AddSeconds(seconds).ToString("yyyy-MM-ddTHH:mm:ssZ");

        [Fact]
        public void LogAreaIsDecodedAndExportedToCsv()
        {
            var logs = Retrieve(LogArea(), CiXml, out var error);

            Assert.Null(error);
            Assert.Equal(0, logs.TimeAdjustment);
            Assert.Equal(new[] { LogKind.Periodic, LogKind.Event, LogKind.Alarm }, logs.Logs.Select(log => log.Kind));
            Assert.Equal(Uuid, logs.Logs[2].DeviceUUID);

            var trend = logs.Logs[0].Variables;
            Assert.Equal(new[] { "Temp", "Pump", "Count" }, trend.Select(v => v.Name));
            Assert.Equal(new[] { T0 - 120, T0 - 60, T0, T0 + 60 }, trend[0].Samples.Select(s => s.TimeStamp));
            Assert.Equal(new object[] { null, 20.5f, 21.5f, 22.5f }, trend[0].Samples.Select(s => s.Value));
            Assert.Equal(new object[] { null, true, true, false }, trend[1].Samples.Select(s => s.Value));
            Assert.Equal(new object[] { null, 99, 100, 101 }, trend[2].Samples.Select(s => s.Value));

            var setpoint = Assert.Single(logs.Logs[1].Variables);
            Assert.Equal(new[] { T0 + 10, T0 + 30 }, setpoint.Samples.Select(s => s.TimeStamp));
            Assert.Equal(new object[] { 19.25f, 18.5f }, setpoint.Samples.Select(s => s.Value));

            var alarms = ((AlarmDataLog)logs.Logs[2]).Datas;
            Assert.Equal(new uint[] { 7, 9 }, alarms.Select(a => a.ID));
            Assert.Equal(new uint[] { 1, 0 }, alarms.Select(a => a.EventType));
            Assert.Equal(Start.AddSeconds(5), alarms[0].TimeStamp);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, alarms[0].Var1);
            Assert.Equal(new byte[] { 5, 6, 7, 8 }, alarms[0].Var2);

            var rows = logs.ToCSV().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            Assert.Equal("DeviceTime,2024-05-06T08:00:00Z", rows[0]);
            Assert.Equal("Geolocation,Unknown", rows[3]);
            Assert.Equal(new[] { "DeviceUUID,0102030405060708", "Name,Trend", "ID,1", "Kind,Periodic", "" }, rows.Skip(5).Take(5));
            Assert.Equal("Name/TimeStamp," + string.Join(",", new[] { T0 - 120, T0 - 60, T0, T0 + 60 }.Select(Stamp)), rows[10]);
            Assert.Contains("Pump,,True,True,False", rows);
            Assert.Contains("Count,,99,100,101", rows);
            Assert.Contains("Kind,Alarm", rows);
        }

        [Theory]
        [InlineData(45, "generic")]
        [InlineData(70, "log")]
        [InlineData(0, "layout")]
        public void DamagedLogAreaGivesTheProjectError(int damagedByte, string damage)
        {
            var memory = LogArea();
            memory[damagedByte] ^= 0x01;
            var ciXml = damage == "layout" ? CiXml.Replace("I=\"2\"", "I=\"5\"") : CiXml;

            Retrieve(memory, ciXml, out var error);

            var expected = damage == "generic" ? TargetingStrings.WrongGenericLogsHeaderCRC
                : damage == "log" ? string.Format(TargetingStrings.CRCErrorParsingLogHeader, LogKind.Periodic)
                : string.Format(TargetingStrings.LayoutInfoNotFoundForLog, 2);
            Assert.Equal(expected, error);
        }

        [Theory]
        [InlineData(CompressionType.None)]
        [InlineData(CompressionType.BZip2)]
        [InlineData(CompressionType.LZ4)]
        [InlineData(CompressionType.LZMA)]
        public void CompressedBlockIsReadBackAndDamagedHeaderRefused(CompressionType type)
        {
            var payload = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat(CiXml, 4)));
            var guid = Guid.NewGuid();

            var block = CompressionHeader.Compress(payload, guid, type, CompressionHeader.FileTypes.CommissioningInfo, out var crc32);
            var header = CompressionHeader.Parse(block.Take(CompressionHeader.SIZE).ToArray());

            Assert.Equal(1, header.Version);
            Assert.Equal(guid, header.Guid);
            Assert.Equal((uint)payload.Length, header.SizePayload);
            Assert.Equal(crc32, header.CrcPayload);
            Assert.Equal((ushort)type, header.CompressionType);
            Assert.Equal((ushort)CompressionHeader.FileTypes.CommissioningInfo, header.FileType);
            Assert.Equal(block.Length - CompressionHeader.SIZE, (int)header.CompressedSize);
            Assert.Equal(block.Take(CompressionHeader.SIZE), header.GetBytes());
            Assert.Equal(payload, CompressionHeader.Decompress(block));
            if (type == CompressionType.None)
                Assert.Equal(payload, block.Skip(CompressionHeader.SIZE));
            else
                Assert.True(header.CompressedSize < payload.Length);

            var damaged = (byte[])block.Clone();
            damaged[20] ^= 0x01;
            Assert.Null(CompressionHeader.Parse(damaged.Take(CompressionHeader.SIZE).ToArray()));
            Assert.Null(CompressionHeader.Decompress(damaged));
            var badPayload = (byte[])block.Clone();
            badPayload[CompressionHeader.SIZE + header.CompressedSize / 2] ^= 0x01;
            Assert.Null(CompressionHeader.Decompress(badPayload));
        }

        private static void LoadTarget(string signature)
        {
            TargetsInfoManager.GetTargetsInfo().Clear();
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "Test.tdef"),
                "<Target><Identity><Name>Test</Name><Description>Test target</Description><Family Id=\"3\">F</Family>" +
                "<Model Id=\"4\">M</Model><Signatures><Signature Type=\"OS\" Sign=\"" + signature + "\" /></Signatures>" +
                "</Identity></Target>");
            TargetsInfoManager.LoadTargetsInfo(dir);
            Directory.Delete(dir, true);
        }

        // Firmware: CRC (CCITT, over the rest of the file), days since 1970, length, signature, version
        private static byte[] Firmware(string signature, string version)
        {
            var binary = new byte[300];
            for (var i = 24; i < binary.Length; i++)
                binary[i] = (byte)(i * 7);
            BitConverter.GetBytes((ushort)19849).CopyTo(binary, 2);
            BitConverter.GetBytes(binary.Length).CopyTo(binary, 4);
            Encoding.ASCII.GetBytes(signature + version).CopyTo(binary, 8);
            var crc = Crc16_CCITT.Crc16(binary.Length - 2, binary.Skip(2).ToArray());
            BitConverter.GetBytes(crc).CopyTo(binary, 0);
            return binary;
        }

        [Fact]
        public void FirmwareHeaderIsCheckedByItsCrc()
        {
            LoadTarget("TESTOS01");
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var firmware = Firmware("TESTOS01", "v1.0.183");
            File.WriteAllBytes(path, firmware);

            var info = new BinaryFileInfo(path);

            Assert.True(info.IsValid);
            Assert.Equal(10183, info.Version);
            Assert.Equal("1.0.183", BinaryFileInfo.FormatVersion(info.Version));
            Assert.Equal(new DateTime(2024, 5, 6), info.Date);
            Assert.Equal(BinaryType.OS, info.SignatureInfo.Type);

            firmware[200] ^= 0x01;
            File.WriteAllBytes(path, firmware);
            Assert.Equal(BinaryFileInfoError.CrcMismatch, new BinaryFileInfo(path).Error);
            Assert.False(new BinaryFileInfo(path).IsValid);
            File.WriteAllBytes(path, Firmware("UNKNOWN0", "v1.0.183"));
            Assert.Equal(BinaryFileInfoError.HeaderInvalid, new BinaryFileInfo(path).Error);
            File.Delete(path);
        }

        [Fact]
        public void SmartPacketGivesItsBlocksAndDamagedOneIsRefused()
        {
            LoadTarget("TESTOS01");
            var manager = new CCFileManager { ContainerCode = 955, Verify = VerifyMode.Crc16 };
            manager.AddBlock(new CCBlock(955, 1, CompressionHeader.Compress(Encoding.UTF8.GetBytes(CiXml),
                CompressionType.LZ4, CompressionHeader.FileTypes.CommissioningInfo)));
            manager.AddBlock(new CCBlock(5, 0, Firmware("TESTOS01", "v1.0.183")));
            manager.AddBlock(new CCBlock(177, 1, BitConverter.GetBytes(10012)));
            Assert.Null(manager.Save(out byte[] file));

            var packet = new SmartPacket(file);

            Assert.True(packet.IsOk);
            Assert.Equal(SmartPacketBinary.Firmware, packet.Content);
            Assert.Equal("Trend", packet.TryGetCommissioningInfo().GetLayout(CommissioningLayoutType.Log)[0].Name);
            Assert.Equal(SmartPacketBinaryStatus.Present, packet.TryGetBinVersion(SmartPacketBinary.Firmware, out var firmware));
            Assert.Equal(10183, firmware);
            Assert.Equal(SmartPacketBinaryStatus.Reference, packet.TryGetBinVersion(SmartPacketBinary.Boot, out var boot));
            Assert.Equal(10012, boot);

            file[file.Length - 1] ^= 0x01;
            Assert.False(new SmartPacket(file).IsOk);
        }

        [Theory]
        [InlineData(DataKind.BOOL, "01", "TRUE", "TRUE")]
        [InlineData(DataKind.SINT, "FF", "-1", "-1")]
        [InlineData(DataKind.INT, "FEFF", "-2", "-2")]
        [InlineData(DataKind.DINT, "A0860100", "100000", "100000")]
        [InlineData(DataKind.ULINT, "0500000000000080", "9223372036854775813", "9223372036854775813")]
        [InlineData(DataKind.WORD, "FF00", "16#00FF", "16#FF")]
        [InlineData(DataKind.REAL, "0000AC41", "21.5", "21.5")]
        [InlineData(DataKind.LREAL, "000000000000D0BF", "-0.25", "-0.25")]
        [InlineData(DataKind.CHAR, "41", "'A'", "'A'")]
        [InlineData(DataKind.STRING, "0002486900", "'Hi'", "'Hi'")]
        [InlineData(DataKind.WSTRING, "0000020048006900" + "0000", "\"Hi\"", "\"Hi\"")]
        [InlineData(DataKind.TIME, "C5079705", "1d2h3m4s5ms", "1d2h3m4s5ms")]
        [InlineData(DataKind.LTIME, "C507970500000000", "1d2h3m4s5ms", "1d2h3m4s5ms")]
        [InlineData(DataKind.DATE, "801D3866", "2024-05-06", "2024-05-06")]
        [InlineData(DataKind.DT, "D9813866", "2024-05-06-07:08:09", "2024-05-06-07:08:09")]
        [InlineData(DataKind.TOD, "59640000", "07:08:09", "07:08:09")]
        public void ValueIsDecodedFormattedParsedAndEncodedBack(DataKind kind, string hex, string formatted, string text)
        {
            var bytes = Convert.FromHexString(hex);

            var value = DataTypeConverter.ConvertBytes(bytes, kind, 0x01);

            Assert.Equal(formatted, DataTypeConverter.FormatValue(value, kind));
            Assert.Equal(text, value.ToText(kind));
            Assert.Null(DataTypeConverter.TryParseValue(formatted, kind, out var parsed));
            Assert.Equal(bytes, DataTypeConverter.ConvertValue(parsed, kind, 0x01));
            Assert.Equal(bytes, DataTypeConverter.ConvertValue(value, kind, 0x01));
        }
    }
}
