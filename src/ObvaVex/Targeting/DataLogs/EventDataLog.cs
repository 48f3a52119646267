using ObvaVex.Targeting.DataLogs.Headers;
using ObvaVex.Targeting.Resources;
using System;
using System.Linq;

namespace ObvaVex.Targeting.DataLogs
{
    /// <summary>
    /// Logging element responsible for handling event logs.
    /// </summary>
    public class EventDataLog : DataLog<EventLogHeader>
    {
        /// <summary>
        /// Gets the size of the data, in bytes.
        /// </summary>
        public override uint DataSize => base.DataSize + Header.SamplesCount * 4;

        /// <summary>
        /// Initializes a new instance of the EventDataLog class
        /// </summary>
        public EventDataLog(EventLogHeader header) : base(header)
        { }

        /// <summary>
        /// Update the log header data with the specified information.
        /// </summary>
        /// <param name="header">New log header</param>
        protected override void UpdateHeaderData(EventLogHeader header)
        {
            base.UpdateHeaderData(header);
            Header.LastSampleIndex = header.LastSampleIndex;
        }

        /// <summary>
        /// Gets all log records from last event sample
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <param name="timeAdjustment">Device time adjustment in seconds</param>
        /// <param name="logRecords">Resulting log records</param>
        /// <returns>Error string of null</returns>
        protected override string TryGetLogRecords(ReadLogData readDataFunc, long timeAdjustment, out DataLogRecordsCollection logRecords)
        {
            logRecords = new DataLogRecordsCollection();

            // The current samples can never exceed the log capacity
            if (Header.CurrentSamplesCount > Header.SamplesCount)
                return TargetingStrings.InvalidHeaderLength;

            // Compute the timestamps array location
            var dataLength = Header.CurrentSamplesCount * 4;

            // Read and parse them
            var error = readDataFunc.Invoke(MemoryOffset + HeaderSize, dataLength, out var data);
            if (!string.IsNullOrEmpty(error))
                return error;

            if (data == null || data.Length < dataLength)
                return string.Format(TargetingStrings.ReceivedNBytesInsteadOf, data?.Length ?? 0, dataLength);

            for (ulong i = 0; i < Header.CurrentSamplesCount; i++)
            {
                var timeStamp = BitConverter.ToUInt32(data, (int)i * 4);
                timeStamp = (uint)((long) timeStamp + timeAdjustment);
                logRecords.Add((uint)i, timeStamp);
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
            // Parse timestamp values
            var timeStampsLength = Header.SamplesCount * 4;

            //
            // Parse sample log records
            //
            var error = TryGetLogRecords(readDataFunc, timeAdjustment, out var logRecords);
            if (!string.IsNullOrWhiteSpace(error))
                return error;

            // Parse the values
            return ReadLogRecords(readDataFunc, logRecords, timeStampsLength, cacheTimeStamp, timeStamp);
        }

    }
}
