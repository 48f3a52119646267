using ObvaVex.Communication;
using ObvaVex.Components.Services;
using ObvaVex.Services;
using ObvaVex.Targeting.DataLogs.Headers;
using ObvaVex.Targeting.DataLogs.Utils;
using ObvaVex.Targeting.Resources;
using ObvaVex.Utils;
using System;
using System.Linq;
using System.Xml;

namespace ObvaVex.Targeting.DataLogs
{
    /// <summary>
    /// Class that holds all the logs and other detailed information about them, such as, retrieving time,
    /// geolocation, etc.
    /// </summary>
    public class DeviceLogs 
    {
        /// <summary>
        /// Value used for verification when reading generic logs header, to see if the device is really sending
        /// the information for the file system block.
        /// </summary>
        private const ushort MAX_HEADER_LENGTH = 128;
        
        /// <summary>
        /// Commissioning information used to perform retrieving operations.
        /// </summary>
        private readonly CommissioningInfo commissioningInfo;

        /// <summary>
        /// Flag that states if this instance was initialized (the header and logs records info were read), and
        /// UpdateLogs() can be called at any time.
        /// </summary>
        private bool initialized = false;


        /// <summary>
        /// Gets the device time when <see cref="RetrieveLogs"/> function was called.
        /// </summary>
        public DateTime DeviceTime { get; }

        /// <summary>
        /// Gets the device time when <see cref="RetrieveLogs"/> function was called,
        /// in XSD.DateTime format, to be used in JSON serialization.
        /// </summary>
        public string DeviceTimeUTC { get; }

        /// <summary>
        /// Gets or sets the current device geolocation information
        /// </summary>
        public GeolocationPosition Geolocation { get; set; }

        /// <summary>
        /// Gets the file system generic header data object
        /// </summary>
        public GenericLogsHeader Header { get; private set; }
       
        /// <summary>
        /// Gets an array with every loaded log data object
        /// </summary>
        public BaseDataLog[] Logs { get; private set; }

        /// <summary>
        /// Gets the target model geometry
        /// </summary>
        public uint ModelGeometry { get; }
        
        /// <summary>
        /// Gets the target project GUID.
        /// </summary>
        public Guid ProjectGuid { get; }

        /// <summary>
        /// Gets the target project version
        /// </summary>
        public string ProjectVersion { get; }

        /// <summary>
        /// Gets the instant in which the commissioning file was created.
        /// </summary>
        public DateTime RetrievingTime { get; }

        /// <summary>
        /// Gets the instant in which the commissioning file was created,
        /// in XSD.DateTime format, to be used in JSON serialization.
        /// </summary>
        public string RetrievingTimeUTC { get; }

        /// <summary>
        /// Gets the time interval, in seconds, between the host clock and the device clock.
        /// It can be used to bypass RTC, if needed.
        /// </summary>
        public long TimeAdjustment { get; }

        /// <summary>
        /// Gets the time interval, in seconds, between the host clock and the device clock
        /// when targeting device is set for using local time instead of UTC.
        /// </summary>
        public long TimeStampOffset { get; }

        /// <summary>
        /// Gets the device time zone.
        /// </summary>
        public string Timezone { get; }

        /// <summary>
        /// Gets the device time zone name.
        /// </summary>
        public string TimeZoneName { get; }


        /// <summary>
        /// Initializes a new instance of the DeviceLogs class.
        /// </summary>
        /// <param name="commissioningInfo">Commissioning information used to retrieve logs</param>
        /// <param name="deviceDateTime">Device date time value</param>
        public DeviceLogs(CommissioningInfo commissioningInfo, DateTime deviceDateTime)
        {
            this.commissioningInfo = commissioningInfo;

            var currentTime = DateTime.UtcNow;

            DeviceTime = deviceDateTime;
            DeviceTimeUTC = XmlConvert.ToString(DeviceTime, XmlDateTimeSerializationMode.Utc);
            RetrievingTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day,
                currentTime.Hour, currentTime.Minute , currentTime.Second, DateTimeKind.Utc);
            RetrievingTimeUTC = XmlConvert.ToString(RetrievingTime, XmlDateTimeSerializationMode.Utc);
            
            var deviceDate = CommUtils.ToDeviceTime(deviceDateTime);
            var refDate = CommUtils.ToDeviceTime(RetrievingTime);
            
            if (deviceDate < 1262304000L)
                TimeAdjustment = refDate - deviceDate;

            // Make timestamp to adjust to local time.
            if (commissioningInfo.DeviceInfo.LocalTimeOnly)
            {
                var offset = DateTime.UtcNow - DateTime.Now;
                TimeStampOffset = (long) offset.TotalSeconds;
            }

            Geolocation = GeolocationPosition.Unknown;
            Timezone = IoC.Instance.Resolve<IPosixZoneService>()?.GetPosixString(TimeZoneInfo.Local);
            TimeZoneName = TimeZoneInfo.Local.DisplayName;
            
            ProjectGuid = commissioningInfo.Info.Guid;
            ProjectVersion = commissioningInfo.Info.Version;
            ModelGeometry = commissioningInfo.Info.Crc;

            Logs = new BaseDataLog[0];
        }


        /// <summary>
        /// Load the log information.
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <param name="offset">File system base memory offset in device</param>
        /// <param name="cacheTimeStamp">If true the log must cache log record timestamps in registry</param>
        /// <param name="timeStamp">If different than 0, the timestamp from which the records will be retrieved from device</param>
        /// <param name="operation">Operation object instance, or null to disable events reporting.</param>
        /// <returns>Error message, if some problem occurs</returns>
        public string RetrieveLogs(ReadLogData readDataFunc, uint offset, bool cacheTimeStamp, uint timeStamp,
            LoadingOperation operation)
        {
            // Read generic header
            var error = ReadGenericHeader(readDataFunc, offset);
            if (!string.IsNullOrEmpty(error))
                return error;

            // Read all logs headers
            error = ReadHeaders(readDataFunc, offset);
            if (!string.IsNullOrEmpty(error))
                return error;

            // Laod logs layouts
            error = LoadLayouts();
            if (!string.IsNullOrEmpty(error))
                return error;

            initialized = true;
            
            // Finish by updating logs records
            try
            {
                operation?.PushState(null, null, null, false, "{0}/{1}");
                error = UpdateLogs(readDataFunc, cacheTimeStamp, timeStamp, operation);
            }
            finally 
            {
                operation?.PopState();
            }

            return error;
        }

        /// <summary>
        /// Update the log record after they are loaded
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <param name="cacheTimeStamp">If true the log must cache log record timestamps in registry</param>
        /// <param name="timeStamp">If different than 0, the timestamp from which the records will be retrieved from device</param>
        /// <param name="operation">Operation object instance, or null to disable events reporting.</param>
        /// <returns>Error message, if some problem occurs</returns>
        public string UpdateLogs(ReadLogData readDataFunc, bool cacheTimeStamp, uint timeStamp,
            LoadingOperation operation)
        {
            if (!initialized)
                return string.Format(TargetingStrings.DataLogNotInitialized, nameof(RetrieveLogs));

            for (var i = 0; i < Logs.Length; i++)
            {
                operation?.UpdateProgress(i + 1, Logs.Length);
                var error = Logs[i].UpdateData(readDataFunc, TimeAdjustment + TimeStampOffset, cacheTimeStamp, timeStamp);
                if (!string.IsNullOrEmpty(error))
                    return error;
            }

            return null;
        }

        public bool CheckForNewLogs(ReadLogData readDataFunc, uint offset, out string error)
        {
            // Read generic header
            error = ReadGenericHeader(readDataFunc, offset);
            if (!string.IsNullOrEmpty(error))
                return false;

            // Read all logs headers
            error = ReadHeaders(readDataFunc, offset);
            if (!string.IsNullOrEmpty(error))
                return false;

            foreach (var log in Logs)
            {
                if (log.TryCheckForUpdates(readDataFunc, TimeAdjustment + TimeStampOffset, out var logError))
                    return true;

                if (string.IsNullOrEmpty(error))
                    error = logError;
            }

            return false;
        }
        

        /// <summary>
        /// Creates a log object that corresponds to the specified log header.
        /// </summary>
        /// <param name="header">Log header information</param>
        /// <param name="memoryOffset">Log header memory offset</param>
        /// <returns>The created log object, or null if not supported.</returns>
        private BaseDataLog CreateLog(BaseLogHeader header, uint memoryOffset)
        {
            // Create a log with the correct logger type
            BaseDataLog log;
            switch (header.Info.LogKind)
            {
                case LogKind.Periodic:
                    log = new PeriodicDataLog((PeriodicLogHeader)header);
                    break;
                case LogKind.Event:
                    log = new EventDataLog((EventLogHeader)header);
                    break;
                case LogKind.Alarm:
                    log = new AlarmDataLog((AlarmLogHeader)header);
                    break;
                default:
                    return null;
            }

            log.MemoryOffset = memoryOffset;
            return log;
        }

        /// <summary>
        /// Loads the layouts for every existing log.
        /// </summary>
        /// <returns>Error string or null</returns>
        private string LoadLayouts()
        {
            foreach (var log in Logs)
            {
                if (log.Kind == LogKind.Alarm)
                    continue;
                
                var info = commissioningInfo.Layouts.FirstOrDefault(item =>
                    item.Type == CommissioningLayoutType.Log && item.Id == log.ID);

                if (info == null)
                    return string.Format(TargetingStrings.LayoutInfoNotFoundForLog, log.ID);

                log.Name = info.Name;
                
                foreach (var parameter in info.Parameters)
                {
                    var paramInfo = commissioningInfo.GetParameter(parameter.Name);
                    var bitOffset = parameter.Offset * 8 + parameter.Bit;
                    log.AddOrUpdateVariable(
                        paramInfo.Name, 
                        paramInfo.DataKind, 
                        bitOffset, 
                        parameter.Factor, 
                        parameter.Increment);
                }
            }

            return null;
        }

        /// <summary>
        /// Read the generic header from the specified address.
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <param name="offset">File system base memory offset in device</param>
        /// <returns>Error message, if some problem occurs</returns>
        private string ReadGenericHeader(ReadLogData readDataFunc, uint offset)
        {
            var error = TryGetGenericLogsHeader(readDataFunc, offset, out var header);
            if (!string.IsNullOrEmpty(error))
                return error;

            Header = header;
            return null;
        }

        /// <summary>
        /// Retrieves the header for all logs
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <param name="offset">File system base memory offset in device</param>
        /// <returns>Error message, if some problem occurs</returns>
        private string ReadHeaders(ReadLogData readDataFunc, uint offset)
        {
            if (Header == null)
                return string.Format(TargetingStrings.ItemNotInitialized, nameof(Header));

            // Reserve space for log header info
            Logs = new BaseDataLog[Header.LogsCount];

            // Goto after generic header start and fill every log in array
            offset += Header.HeaderLength;
            for (var i = 0; i < Header.LogsCount; i++)
            {
                // Get log header and create the log object
                var error = TryGetLogHeader(readDataFunc, offset, out var header);
                if (!string.IsNullOrEmpty(error))
                    return error;

                var log = CreateLog(header, offset);
                Logs[i] = log;

                // Update the base memory offset
                offset += log.Size;
            }

            return null;
        }

        /// <summary>
        /// Gets the generic logs header from the specified memory offset.
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <param name="offset">The offset of the header start</param>
        /// <param name="logsHeader">Returns the decoded log header</param>
        /// <returns>Error string, or null if no error occur</returns>
        private string TryGetGenericLogsHeader(ReadLogData readDataFunc, uint offset, out GenericLogsHeader logsHeader)
        {
            logsHeader = null;

            //
            // Fully read generic logs header
            //
            var error = readDataFunc.Invoke(offset + 1, 2, out var data);
            if (!string.IsNullOrEmpty(error))
                return error;

            ushort headerLength = BitConverter.ToUInt16(data, 0);
            if (headerLength < 11 || headerLength > MAX_HEADER_LENGTH)
                return TargetingStrings.InvalidHeaderLength;

            error = readDataFunc.Invoke(offset, headerLength, out data);
            if (!string.IsNullOrEmpty(error))
                return error;

            if (data == null || data.Length < headerLength)
                return string.Format(TargetingStrings.ReceivedNBytesInsteadOf, data?.Length ?? 0, headerLength);

            error = TryParseGenericLogsHeader(data, out logsHeader);
            if (!string.IsNullOrEmpty(error))
                return error;

            return null;
        }

        /// <summary>
        /// Gets the specified log header from the specified memory offset.
        /// </summary>
        /// <param name="readDataFunc">Function for reading data from device</param>
        /// <param name="offset">The offset of the header start</param>
        /// <param name="header">Returns the decoded log header</param>
        /// <returns>Error string, or null if no error occur</returns>
        private string TryGetLogHeader(ReadLogData readDataFunc, uint offset, out BaseLogHeader header)
        {
            // Initialize output
            header = null;

            // Read log 12-bytes identifier part
            var error = readDataFunc.Invoke(offset, 12, out var identifierBytes);
            if (!string.IsNullOrEmpty(error))
                return error;

            // Read log header length / version / etc..
            error = TryParseLogHeaderInfo(identifierBytes, out var headerInfo);
            if (!string.IsNullOrEmpty(error))
                return error;

            // Move offset and read whole header
            offset += 12;
            error = readDataFunc.Invoke(offset, (uint)(headerInfo.Length - 12), out var headerBytes);
            if (!string.IsNullOrEmpty(error))
                return error;

            var bytes = new byte[identifierBytes.Length + headerBytes.Length];
            identifierBytes.CopyTo(bytes, 0);
            headerBytes.CopyTo(bytes, identifierBytes.Length);

            return LogUtils.TryParseLogHeader(bytes, headerInfo, out header);
        }

        /// <summary>
        /// Parses the specified bytes to a generic logs header.
        /// </summary>
        /// <param name="data">Byte array to be parsed</param>
        /// <param name="logsHeader">Return the generic logs header</param>
        /// <returns>Error string, or null if no error occur</returns>
        private string TryParseGenericLogsHeader(byte[] data, out GenericLogsHeader logsHeader)
        {
            logsHeader = null;

            var crc16 = new Crc16();
            ushort computedCrc = BitConverter.ToUInt16(data, data.Length - 2);

            // Matches device computation method for skipping CRC bytes
            if (crc16.ComputeChecksum(data.Take(data.Length - 2).ToArray(), 0) != computedCrc)
            {
                return TargetingStrings.WrongGenericLogsHeaderCRC;
            }

            var header = new GenericLogsHeader();
            int startIndex = 0;

            header.Version = data[startIndex];
            ++startIndex;
            header.HeaderLength = BitConverter.ToUInt16(data, startIndex);
            startIndex += 2;
            header.LogsCount = BitConverter.ToUInt16(data, startIndex);
            startIndex += 2;
            header.LogsCRC = BitConverter.ToUInt32(data, startIndex);
            startIndex += 4;

            var length = header.HeaderLength - startIndex - 2;
            header.SpareBytes = new byte[length];
            Array.Copy(data, startIndex, header.SpareBytes, 0, length);
            startIndex += header.SpareBytes.Length;

            header.CRC = BitConverter.ToUInt16(data, startIndex);

            logsHeader = header;

            return null;
        }

        /// <summary>
        /// Parses the specified bytes to a log header info.
        /// </summary>
        /// <param name="data">Byte array to be parsed</param>
        /// <param name="headerInfo">Return the log header info</param>
        /// <returns>Error string, or null if no error occur</returns>
        private string TryParseLogHeaderInfo(byte[] data, out LogHeaderInfo headerInfo)
        {
            headerInfo = null;

            // Check if data is enough
            if (data.Length < 12)
            {
                return string.Format(TargetingStrings.ReceivedNBytesInsteadOf, data.Length, 12);
            }

            // Parse data
            headerInfo = new LogHeaderInfo();
            int startIndex = 0;

            headerInfo.DeviceUUID = BitConverter.ToUInt64(data, startIndex);
            startIndex += 8;
            headerInfo.LogKind = (LogKind)data[startIndex];
            startIndex ++;
            headerInfo.Version = data[startIndex];
            startIndex ++;
            headerInfo.Length = BitConverter.ToUInt16(data, startIndex);

            // Check validation
            if (headerInfo.Length <= 12 || headerInfo.Length > MAX_HEADER_LENGTH)
            {
                headerInfo = null;
                return TargetingStrings.InvalidHeaderLength;
            }

            return null;
        }
    }
}
