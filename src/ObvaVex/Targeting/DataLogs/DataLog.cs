using ObvaVex.Components.Services;
using ObvaVex.Targeting.DataLogs.Headers;
using ObvaVex.Targeting.DataLogs.Utils;
using ObvaVex.Targeting.Resources;
using ObvaVex.Utils;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace ObvaVex.Targeting.DataLogs
{
    /// <summary>
    /// Base class for data logging data element, containing the common functionality to all log kinds.
    /// </summary>
    public abstract class DataLog<T>: BaseDataLog where T: BaseLogHeader
    {
        /// <summary>
        /// Registry service for caching last read register values
        /// </summary>
        private IRegistryService registryService = null;


        /// <summary>
        /// Retrieve the log header.
        /// </summary>
        [JsonIgnore]
        public T Header { get; }

        /// <summary>
        /// Gets the size of the data, in bytes.
        /// </summary>
        public override uint DataSize 
        {
            get => Header.SamplesCount * Header.SampleLength;
        }

        /// <summary>
        /// Gets the size of the header, in bytes.
        /// </summary>
        public override uint HeaderSize 
        {
            get => Header.Info.Length;
        }

        /// <summary>
        /// Gets the ID of this log
        /// </summary>
        public override ushort ID => Header.LogID;

        /// <summary>
        /// Gets the log kind
        /// </summary>
        public override LogKind Kind => Header.Info.LogKind;

        /// <summary>
        /// Gets the Device UUID owner of this log
        /// </summary>
        public override ulong DeviceUUID { get => Header.Info.DeviceUUID; }

        /// <summary>
        /// Gets the registry key for caching log records time stamps.
        /// </summary>
        public string RegistryKey => $"{nameof(DataLog<T>)}-{DeviceUUID}-{ID}-v2";

        /// <summary>
        /// Gets the registry service instance.
        /// </summary>
        public IRegistryService RegistryService => registryService ?? (registryService = IoC.Instance.Resolve< IRegistryService>());


        /// <summary>
        /// Initializes a new instance of the DataLog class.
        /// </summary>
        /// <param name="header">Log header</param>
        public DataLog(T header)
        {
            Header = header;
        }


        /// <summary>
        /// Read the log data from device, decoding the log status and variables data.
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <param name="timeAdjustment">Device time adjustment in seconds</param>
        /// <param name="cacheTimeStamp">If true the log must cache log record timestamps in registry</param>
        /// <param name="timeStamp">If different than 0, the timestamp from which the records will be retrieved from device</param>
        /// <returns>Error string of null</returns>
        protected abstract string ReadData(ReadLogData readDataFunc, long timeAdjustment, bool cacheTimeStamp, uint timeStamp);

        /// <summary>
        /// Gets all log records currently stored in device.
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <param name="timeAdjustment">Device time adjustment in seconds</param>
        /// <param name="logRecords">Resulting log records</param>
        /// <returns>Error string of null</returns>
        protected abstract string TryGetLogRecords(ReadLogData readDataFunc, long timeAdjustment, out DataLogRecordsCollection logRecords);

        /// <summary>
        /// Check if the log header CRC is different from the current cached one.
        /// If so, the log was changed in device and the header must be updated.
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <param name="error">Error if any</param>
        /// <returns>True if information was changed, False otherwise</returns>
        public bool IsLogHeaderChanged(ReadLogData readDataFunc, out string error)
        {
            uint address = MemoryOffset + Size - 2;
            error = readDataFunc.Invoke( address,2, out var data);
            if (!string.IsNullOrEmpty(error))
                return false;
            
            return BitConverter.ToUInt16(data, 0) != Header.CRC;
        }

        /// <summary>
        /// Update the log header data if it was changed since last time it was loaded/updated.
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <returns>Returns the error string</returns>
        public string UpdateHeader(ReadLogData readDataFunc)
        {
            // Check if log info was changed.
            if (!IsLogHeaderChanged(readDataFunc, out var error))
                return error;

            // Read log header
            error = readDataFunc.Invoke(MemoryOffset, HeaderSize, out var data);
            if (!string.IsNullOrEmpty(error))
                return error;

            // Parse log
            error = LogUtils.TryParseLogHeader(data, Header.Info, out var baseHeader);
            if (!string.IsNullOrEmpty(error))
                return error;

            // Update this register data
            UpdateHeaderData((T)baseHeader);

            return null;
        }

        /// <summary>
        /// Adds a sample to every variable, parsed from the specified record data.
        /// </summary>
        /// <param name="record">Log record</param>
        /// <param name="data">Record payload</param>
        protected void AddRecord(DataLogRecord record, byte[] data)
        {
            // Records taken while powered off hold no valid data
            if (record.PowerOn.HasValue && !record.PowerOn.Value)
                data = null;

            for (var i = 0; i < Variables.Length; i++)
            {
                var bitCount = i == Variables.Length - 1
                    ? (int)((data?.Length ?? 0) * 8 - Variables[i].BitOffset)
                    : (int)(Variables[i + 1].BitOffset - Variables[i].BitOffset);

                Variables[i].AddSample(record.Timestamp, data, bitCount);
            }
        }

        /// <summary>
        /// Reads the payload of the records newer than the specified timestamp and decodes their variables.
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <param name="logRecords">Log records</param>
        /// <param name="additionalDataOffset">Offset of the records data after the log header</param>
        /// <param name="cacheTimeStamp">If true the log must cache log record timestamps in registry</param>
        /// <param name="timeStamp">If different than 0, the timestamp from which the records will be retrieved from device</param>
        /// <returns>Error string of null</returns>
        protected string ReadLogRecords(ReadLogData readDataFunc, DataLogRecordsCollection logRecords, uint additionalDataOffset = 0,
            bool cacheTimeStamp = true, uint timeStamp = 0)
        {
            var memoryManager = new LogMemoryManager(MemoryOffset + HeaderSize + additionalDataOffset, Header.SampleLength);

            if (cacheTimeStamp)
            {
                RegistryService.TryGetValue<uint>(RegistryKey, out var cachedTimeStamp, 0);
                timeStamp = Math.Max(cachedTimeStamp, timeStamp);
            }

            var newRecords = logRecords.Where(item => item.Timestamp > timeStamp).ToList();
            foreach (var record in newRecords)
            {
                memoryManager.AddRecord(record.Index);
                if (timeStamp < record.Timestamp)
                    timeStamp = record.Timestamp;
            }

            if (!newRecords.Any(record => record.Payload == null))
            {
                // Every payload is already known
                newRecords.ForEach(record => AddRecord(record, record.Payload));
            }
            else
            {
                // Read the records data section by section
                foreach (var section in memoryManager.Sections)
                {
                    var error = readDataFunc.Invoke(section.Offset, section.Size, out var data);
                    if (!string.IsNullOrEmpty(error))
                        return error;

                    for (var i = 0; i < section.RecordsCount; i++)
                    {
                        var recordIndex = (uint)(section.StartRecordIndex + i);
                        var dataOffset = i * Header.SampleLength;
                        var recordData = data.Slice((int)dataOffset, (int)Header.SampleLength);
                        AddRecord(logRecords[recordIndex], recordData);
                    }
                }
            }

            if (cacheTimeStamp && timeStamp != 0)
                RegistryService.TrySetValue<uint>(RegistryKey, timeStamp);

            return null;
        }

        /// <summary>
        /// Update the log header data with the specified information.
        /// </summary>
        /// <param name="header">New log header</param>
        protected virtual void UpdateHeaderData(T header)
        {
            Header.CurrentSamplesCount = header.CurrentSamplesCount;
            Header.CRC = header.CRC;
        }

        /// <summary>
        /// Checks if the device holds records newer than the last cached timestamp.
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <param name="timeAdjustment">Device time adjustment in seconds</param>
        /// <param name="error">Error if any</param>
        /// <returns>True if there are new records, False otherwise</returns>
        public override bool TryCheckForUpdates(ReadLogData readDataFunc, long timeAdjustment, out string error)
        {
            RegistryService.TryGetValue<uint>(RegistryKey, out var lastCacheTimeStamp, 0);

            error = TryGetLogRecords(readDataFunc, timeAdjustment, out var logRecords);
            if (!string.IsNullOrWhiteSpace(error))
                return false;

            return logRecords.Where(item => item.Timestamp > lastCacheTimeStamp).ToArray().Length != 0;
        }

        /// <summary>
        /// Reads the log data from device, if the log holds any sample.
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <param name="timeAdjustment">Device time adjustment in seconds</param>
        /// <param name="cacheTimeStamp">If true the log must cache log record timestamps in registry</param>
        /// <param name="timeStamp">If different than 0, the timestamp from which the records will be retrieved from device</param>
        /// <returns>Error string of null</returns>
        public override string UpdateData(ReadLogData readDataFunc, long timeAdjustment, bool cacheTimeStamp, uint timeStamp)
        {
            if (Header.CurrentSamplesCount == 0)
                return null;

            return ReadData(readDataFunc, timeAdjustment, cacheTimeStamp, timeStamp);
        }
    }
}
