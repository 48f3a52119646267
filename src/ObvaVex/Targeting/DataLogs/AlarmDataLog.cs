/*
 * Reads up to 40 alarm records from device memory and decodes each into an alarm. ReadData calls
 * TryGetLogRecords, which reads the sample block just past the header and wraps each fixed-length
 * sample as a record keyed by its index. Each record's payload then becomes an AlarmData. A
 * non-null returned string is an error, and in that case Datas keeps its previous value.
 */
using ObvaVex.Targeting.DataLogs.Headers;
using ObvaVex.Utils;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace ObvaVex.Targeting.DataLogs
{
    public class AlarmDataLog : DataLog<AlarmLogHeader>
    {
        /// <summary>
        /// Decodes one sample payload. Bytes 0-1 hold the ID and bytes 2-3 the event type. Bytes
        /// 4-7 hold seconds added to DateAndTime.MinValue. Var1 and Var2 are four-byte slices
        /// starting at offsets 8 and 12.
        /// </summary>
        public class AlarmData
        {
            byte[] Payload { get; }
            public uint ID => BitConverter.ToUInt16(Payload, 0);
            public uint EventType => BitConverter.ToUInt16(Payload, 2);
            public DateTime TimeStamp => DateAndTime.MinValue.AddSeconds(BitConverter.ToUInt32(Payload, 4));
            public byte[] Var1 => Payload.Slice(8, 4);
            public byte[] Var2 => Payload.Slice(12, 4);

            public AlarmData(byte[] payload)
            {
                Payload = payload;
            }
        }

        public override uint DataSize => base.DataSize;
        public AlarmData[] Datas { get; private set; } = new AlarmData[0];

        public AlarmDataLog(AlarmLogHeader header) : base(header)
        {
        }

        protected override string TryGetLogRecords(ReadLogData readDataFunc, long timeAdjustment, out DataLogRecordsCollection logRecords)
        {
            // Init result
            logRecords = new DataLogRecordsCollection();

            // Read Data
            var count = Math.Min(Math.Min(Header.SamplesCount, Header.CurrentSamplesCount), 40u);
            // count is the smallest of SamplesCount, CurrentSamplesCount and 40, so 100 and 25
            // give 25. The read starts right after the header and covers count times SampleLength
            // bytes.
            var res = readDataFunc(MemoryOffset + HeaderSize, count * Header.SampleLength, out byte[] data);
            if (!string.IsNullOrEmpty(res)) return res;
            // Process all samples
            for (var i = 0; i < count; i++)
            {
                var ts = BitConverter.ToUInt32(data, (int)Header.SampleLength * i + 4);
                // The sum is truncated to uint, so a negative adjustment larger than ts wraps
                // around.
                ts = (uint)(ts + timeAdjustment); // Adjust for timestamp
                logRecords.Add((uint)i, ts, null, data.Slice(i * (int)Header.SampleLength, (int)Header.SampleLength));
            }
            // Done
            return null;
        }

        protected override string ReadData(ReadLogData readDataFunc, long timeAdjustment, bool cacheTimeStamp, uint timeStamp)
        {
            var result = TryGetLogRecords(readDataFunc, timeAdjustment, out var records);
            if (!string.IsNullOrWhiteSpace(result)) return result;
            Datas = records.Select(r => new AlarmData(r.Payload)).ToArray();
            // Done
            return null;
        }
    }
}
