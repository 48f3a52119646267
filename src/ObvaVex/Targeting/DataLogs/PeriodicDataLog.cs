using ObvaVex.Targeting.DataLogs.Headers;
using ObvaVex.Targeting.Resources;
using System.Linq;

namespace ObvaVex.Targeting.DataLogs
{
    /// <summary>
    /// Logging element responsible for handling periodic logs based on the log headers.
    /// </summary>
    public class PeriodicDataLog: DataLog<PeriodicLogHeader>
    {
        /// <summary>
        /// Gets the size of the data, in bytes.
        /// </summary>
        public override uint DataSize => base.DataSize + GetPowerOnHeaderSize();

        /// <summary>
        /// Initializes a new instance of the PeriodicDataLog class
        /// </summary>
        /// <param name="header">Periodic data log header</param>
        public PeriodicDataLog(PeriodicLogHeader header) : base(header)
        {}


        /// <summary>
        /// Gets all log records from start to last sample
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <param name="timeAdjustment">Device time adjustment in seconds</param>
        /// <param name="logRecords">Resulting log records</param>
        /// <returns>Error string of null</returns>
        protected override string TryGetLogRecords(ReadLogData readDataFunc, long timeAdjustment, out DataLogRecordsCollection logRecords)
        {
            logRecords = new DataLogRecordsCollection();

            uint timestamp;
            uint powerOnHeaderSize = GetPowerOnHeaderSize();

            var error = readDataFunc.Invoke(MemoryOffset + HeaderSize, powerOnHeaderSize, out var data);
            if (!string.IsNullOrEmpty(error))
                return error;

            // The power-on bits must cover every sample index used below
            if (Header.LastSampleIndex >= Header.SamplesCount)
                return TargetingStrings.InvalidHeaderLength;

            if (data == null || data.Length < powerOnHeaderSize)
                return string.Format(TargetingStrings.ReceivedNBytesInsteadOf, data?.Length ?? 0, powerOnHeaderSize);

            // First pass is to handle buffer circularity.
            // First samples in the buffer may be the latest ones and vice-versa,
            // due to log configurations and log initial start conditions.
            if (Header.CurrentSamplesCount == Header.SamplesCount &&
                Header.LastSampleIndex != Header.SamplesCount - 1)
            {
                timestamp = Header.StartLogTime - Header.SampleTime;
                timestamp = (uint)((long) timestamp + timeAdjustment);
                for (int i = (int)Header.SamplesCount - 1; i > Header.LastSampleIndex; i--)
                {
                    var powerOn = (data[i / 8] & (1 << (i % 8))) != 0;
                    logRecords.Add((uint)i, timestamp, powerOn, null);
                    timestamp -= Header.SampleTime;
                }
            }

            // Second pass is to handle normal buffering.
            // First samples in the buffer are the latest ones and vice-versa.
            timestamp = Header.StartLogTime;
            timestamp = (uint)((long) timestamp + timeAdjustment);
            for (int i = 0; i <= Header.LastSampleIndex; i++)
            {
                var powerOn = (data[i / 8] & (1 << (i % 8))) != 0;
                logRecords.Add((uint)i, timestamp, powerOn, null);
                timestamp += Header.SampleTime;
            }

            return null;
        }

        /// <summary>
        /// Read and status bit from device, decoding the log status and variables data.
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <param name="timeAdjustment">Device time adjustment in seconds</param>
        /// <param name="cacheTimeStamp">If true the log must cache log record timestamps in registry</param>
        /// <param name="timeStamp">If different than 0, the timestamp from which the records will be retrieved from device</param>
        /// <returns>Error string of null</returns>
        protected override string ReadData(ReadLogData readDataFunc, long timeAdjustment, bool cacheTimeStamp, uint timeStamp)
        {
            // Parse sample log records
            var error = TryGetLogRecords(readDataFunc, timeAdjustment, out var logRecords);
            if (!string.IsNullOrWhiteSpace(error))
                return error;

            // Parse the values
            return ReadLogRecords(readDataFunc, logRecords, GetPowerOnHeaderSize(), cacheTimeStamp, timeStamp);

        }

        /// <summary>
        /// Update the log header data with the specified information.
        /// </summary>
        /// <param name="header">New log header</param>
        protected override void UpdateHeaderData(PeriodicLogHeader header)
        {
            base.UpdateHeaderData(header);
            Header.LastSampleIndex = header.LastSampleIndex;
            Header.StartLogTime = header.StartLogTime;
            Header.LastLogTime = header.LastLogTime;
        }

        /// <summary>
        /// Returns the size of the power on header
        /// </summary>
        /// <returns>Returns the header size</returns>
        private uint GetPowerOnHeaderSize()
        {
            var powerOnHeaderSize = Header.SamplesCount / 8;
            if (Header.SamplesCount % 8 != 0)
                powerOnHeaderSize++;

            return powerOnHeaderSize;
        }
    }
}
