// Stand-in for the controller's files read with FC20 (Read File Record), written from what the app reads:
// LegacyManager.ReadDataBlocks (file 11: the .stc then the language .tar, each behind its 40-byte
// CompressionHeader) and Targeting/DataLogs/DeviceLogs (file 1000: the periodic logs of the .stc's Log layouts;
// file 3000: the alarm history), each a CompressionHeader of type None, then the log area.
// The logs are real: every SampleTime seconds each Log layout records the parameters' current values, and
// each change of an active-alarm parameter (CI ACS entries) records an alarm event; at start the trend
// logs hold the samples of the last BackFill periods, taken with the initial values.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ObvaVex;
using ObvaVex.Compression;
using ObvaVex.Targeting;
using ObvaVex.Targeting.DataLogs;
using ObvaVex.Utils;

namespace Controller
{
    /// <summary>
    /// Files 11, 1000 and 3000 of the controller
    /// </summary>
    public class DeviceFiles
    {
        private const uint SampleTime = 60;
        private const int TrendCapacity = 60;
        private const int AlarmCapacity = 40;
        private const int BackFill = 4;

        /// <summary>
        /// A periodic log: a ring of records with their times
        /// </summary>
        private class Trend
        {
            public CommissioningLayoutInfo Layout;
            public int RecordLength;
            public byte[][] Records = new byte[TrendCapacity][];
            public uint[] Times = new uint[TrendCapacity];
            public uint Start;
            public int Count;
        }

        private readonly ModbusSlave slave;
        private readonly byte[] file11;
        private readonly List<Trend> trends;
        private readonly List<byte[]> alarms = new List<byte[]>();
        private readonly Dictionary<string, bool> alarmStates = new Dictionary<string, bool>();
        private readonly Dictionary<int, byte[]> snapshots = new Dictionary<int, byte[]>();
        private readonly Timer timer;

        public DeviceFiles(ModbusSlave slave, byte[] stc, string[] languageFiles)
        {
            this.slave = slave;
            var guid = slave.Info.Info?.Guid ?? Guid.Empty;
            var tar = new TarArchive();
            foreach (var path in languageFiles)
            {
                tar.Add(Path.GetFileName(path), File.ReadAllBytes(path));
            }
            file11 = Even(CompressionHeader.Compress(stc, guid, CompressionType.LZ4, CompressionHeader.FileTypes.IECC_FILE))
                .Concat(Even(CompressionHeader.Compress(tar.Save(), guid, CompressionType.LZ4, CompressionHeader.FileTypes.IECC_ARCHIVE)))
                .ToArray();

            uint now = (uint)DateAndTime.ToSeconds(slave.Clock);
            trends = slave.Info.GetLayout(CommissioningLayoutType.Log)
                .Select(layout => new Trend { Layout = layout, RecordLength = RecordLength(layout), Start = now - BackFill * SampleTime })
                .ToList();
            Sample();
            timer = new Timer(_ => { lock (slave) { Sample(); } }, null, 1000, 1000);
        }

        /// <summary>
        /// FC20: sub-requests [6][file][record][length in registers], one sub-response [1 + 2 length][6][data] each
        /// </summary>
        public byte[] ReadFileRecord(byte[] pdu)
        {
            var reply = new List<byte> { 20, 0 };
            for (int i = 2; i < 2 + pdu[1]; i += 7)
            {
                int file = BinaryPrimitives.ReadUInt16BigEndian(pdu.AsSpan(i + 1));
                int record = BinaryPrimitives.ReadUInt16BigEndian(pdu.AsSpan(i + 3));
                int length = BinaryPrimitives.ReadUInt16BigEndian(pdu.AsSpan(i + 5));
                var data = pdu[i] == 6 ? GetFile(file, record) : null;
                if (data == null || 2 * record >= data.Length)
                {
                    return ModbusSlave.Error(20, 2);
                }
                reply.Add((byte)(1 + 2 * length));
                reply.Add(6);
                reply.AddRange(Enumerable.Range(2 * record, 2 * length).Select(k => k < data.Length ? data[k] : (byte)0));
            }
            if (reply.Count > 253)
            {
                return ModbusSlave.Error(20, 3);
            }
            reply[1] = (byte)(reply.Count - 2);
            return reply.ToArray();
        }

        /// <summary>
        /// The bytes of a file; a log file is taken anew when read from its start, so that one reading sees one state
        /// </summary>
        private byte[] GetFile(int file, int record)
        {
            if (file == 11)
            {
                return file11;
            }
            if (file != 1000 && file != 3000)
            {
                return null;
            }
            if (record == 0 || !snapshots.ContainsKey(file))
            {
                var logs = file == 1000 ? trends.Select(PeriodicLog).ToList() : new List<byte[]> { AlarmLog() };
                var generic = new byte[16];
                generic[0] = 1;
                BitConverter.TryWriteBytes(generic.AsSpan(1), (ushort)generic.Length);
                BitConverter.TryWriteBytes(generic.AsSpan(3), (ushort)logs.Count);
                var area = WithCrc(generic).Concat(logs.SelectMany(log => log)).ToArray();
                snapshots[file] = CompressionHeader.Compress(area, CompressionType.None, CompressionHeader.FileTypes.CommissioningInfo);
            }
            return snapshots[file];
        }

        /// <summary>
        /// Empties the alarm history and the data logs (the log reset); sampling goes on from now
        /// </summary>
        public void Clear()
        {
            uint now = (uint)DateAndTime.ToSeconds(slave.Clock);
            alarms.Clear();
            foreach (var trend in trends)
            {
                trend.Start = now;
                trend.Count = 0;
            }
        }

        /// <summary>
        /// Takes the samples due and records the alarm changes
        /// </summary>
        private void Sample()
        {
            uint now = (uint)DateAndTime.ToSeconds(slave.Clock);
            foreach (var trend in trends)
            {
                while (trend.Start + trend.Count * SampleTime <= now)
                {
                    int slot = trend.Count % TrendCapacity;
                    trend.Records[slot] = Record(trend);
                    trend.Times[slot] = trend.Start + (uint)trend.Count * SampleTime;
                    trend.Count++;
                }
            }

            var active = slave.Info.AlarmsActive;
            for (int i = 0; i < active.Length; i++)
            {
                bool on = slave.GetValue(active[i].Name) != 0;
                alarmStates.TryGetValue(active[i].Name, out bool wasOn);
                if (on != wasOn)
                {
                    alarmStates[active[i].Name] = on;
                    var record = new byte[16];
                    BitConverter.TryWriteBytes(record.AsSpan(0), ushort.TryParse(active[i].Code, out ushort code) ? code : (ushort)(i + 1));
                    BitConverter.TryWriteBytes(record.AsSpan(2), (ushort)(on ? 0 : 1));
                    BitConverter.TryWriteBytes(record.AsSpan(4), now);
                    alarms.Add(record);
                    if (alarms.Count > AlarmCapacity)
                    {
                        alarms.RemoveAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// Bytes of a record: up to the end of its farthest variable (a scaled REAL takes 2 bytes)
        /// </summary>
        private int RecordLength(CommissioningLayoutInfo layout)
        {
            return layout.Parameters.Select(item => (int)(item.Offset + item.Bit / 8) + NaturalSize(item)).DefaultIfEmpty(0).Max();
        }

        private int NaturalSize(ParameterLayoutInfo item)
        {
            var kind = slave.Info.GetParameter(item.Name)?.DataKind ?? DataKind.INT;
            return (kind & DataKind.ANY_REAL) != 0 && item.Factor != 1 ? 2 : Math.Max(1, (int)kind.GetSizeBit() / 8);
        }

        /// <summary>
        /// A record: each variable at its bit offset, sized as LoggedVariable.AddSample reads it
        /// </summary>
        private byte[] Record(Trend trend)
        {
            var record = new byte[trend.RecordLength];
            var items = trend.Layout.Parameters;
            for (int i = 0; i < items.Length; i++)
            {
                var kind = slave.Info.GetParameter(items[i].Name)?.DataKind ?? DataKind.INT;
                double value = slave.GetValue(items[i].Name);
                uint bit = items[i].Offset * 8 + items[i].Bit;
                uint next = i + 1 < items.Length ? items[i + 1].Offset * 8 + items[i + 1].Bit : (uint)record.Length * 8;
                byte[] bytes;
                int size;
                if (kind == DataKind.BOOL)
                {
                    record[bit / 8] |= (byte)(value != 0 ? 1 << (int)(bit % 8) : 0);
                    continue;
                }
                if ((kind & DataKind.ANY_REAL) != 0 && items[i].Factor != 1)
                {
                    bytes = BitConverter.GetBytes((long)Math.Round((value - items[i].Increment) / items[i].Factor));
                    size = (int)(next - bit) / 8;
                }
                else
                {
                    bytes = kind == DataKind.REAL ? BitConverter.GetBytes((float)value)
                        : kind == DataKind.LREAL ? BitConverter.GetBytes(value)
                        : BitConverter.GetBytes((long)Math.Round(value));
                    size = NaturalSize(items[i]);
                }
                Array.Copy(bytes, 0, record, bit / 8, Math.Min(Math.Min(size, bytes.Length), record.Length - (int)bit / 8));
            }
            return record;
        }

        /// <summary>
        /// Periodic log: 48-byte header, power-on bits, records
        /// </summary>
        private byte[] PeriodicLog(Trend trend)
        {
            int powerOn = (TrendCapacity + 7) / 8;
            int count = Math.Min(trend.Count, TrendCapacity);
            int last = (trend.Count - 1) % TrendCapacity;
            var log = new byte[48 + powerOn + TrendCapacity * trend.RecordLength];
            for (int i = 0; i < count; i++)
            {
                log[48 + i / 8] |= (byte)(1 << (i % 8));
                trend.Records[i].CopyTo(log, 48 + powerOn + i * trend.RecordLength);
            }
            LogHeader(log, LogKind.Periodic, 48, trend.Layout.Id,
                TrendCapacity, (uint)trend.RecordLength, (uint)count, (uint)last, SampleTime, trend.Times[0], trend.Times[last]);
            return log;
        }

        /// <summary>
        /// Alarm log: 32-byte header, then records of ID, event type (0 raised, 1 ended), time, two spare values
        /// </summary>
        private byte[] AlarmLog()
        {
            var log = new byte[32 + AlarmCapacity * 16];
            for (int i = 0; i < alarms.Count; i++)
            {
                alarms[i].CopyTo(log, 32 + 16 * i);
            }
            var layout = slave.Info.GetLayout(CommissioningLayoutType.AlarmLog).FirstOrDefault();
            LogHeader(log, LogKind.Alarm, 32, layout?.Id ?? 0, AlarmCapacity, 16, (uint)alarms.Count);
            return log;
        }

        /// <summary>
        /// Log header: serial, kind, version, length, ID, then the fields from byte 14; CRC-16 last
        /// </summary>
        private static void LogHeader(byte[] log, LogKind kind, int length, int id, params uint[] fields)
        {
            BitConverter.TryWriteBytes(log.AsSpan(0), ModbusSlave.Serial);
            log[8] = (byte)kind;
            log[9] = 1;
            BitConverter.TryWriteBytes(log.AsSpan(10), (ushort)length);
            BitConverter.TryWriteBytes(log.AsSpan(12), (ushort)id);
            for (int i = 0; i < fields.Length; i++)
            {
                BitConverter.TryWriteBytes(log.AsSpan(14 + 4 * i), fields[i]);
            }
            BitConverter.TryWriteBytes(log.AsSpan(length - 2), new Crc16().ComputeChecksum(log.Take(length - 2).ToArray()));
        }

        private static byte[] WithCrc(byte[] block)
        {
            BitConverter.TryWriteBytes(block.AsSpan(block.Length - 2), new Crc16().ComputeChecksum(block.Take(block.Length - 2).ToArray()));
            return block;
        }

        private static byte[] Even(byte[] block)
        {
            return block.Length % 2 == 0 ? block : block.Concat(new byte[1]).ToArray();
        }
    }
}
