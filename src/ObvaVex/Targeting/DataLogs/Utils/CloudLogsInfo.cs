using System;
using System.Linq;

namespace ObvaVex.Targeting.DataLogs.Utils
{
    /// <summary>
    /// Class that holds basic information about device logs and associated variables.
    /// </summary>
    public class CloudLogsInfo
    {
        /// <summary>
        /// Gets the geolocation information (latitude and longitude).
        /// </summary>
        public string Geolocation { get; }

        /// <summary>
        /// Gets the time zone information of the targeting pc, in POSIX format.
        /// </summary>
        public string TimeZone { get; }

        /// <summary>
        /// Gets the time zone name of the targeting pc.
        /// </summary>
        public string TimeZoneName { get; }

        /// <summary>
        /// Gets the device time when the logs retrieving process started.
        /// </summary>
        public string DeviceTime { get; }

        /// <summary>
        /// Gets the instant in which the logs were retrieved, in UTC.
        /// </summary>
        public string RetrievingTime { get; }

        /// <summary>
        /// Gets the time interval, in seconds, between the host clock and the device clock.
        /// </summary>
        public long TimeAdjustment { get; }

        /// <summary>
        /// Gets the device UUID owner of every log that is encapsulated in "Logs" collection.
        /// </summary>
        public ulong DeviceUUID { get; }

        /// <summary>
        /// Gets the target project GUID.
        /// </summary>
        public Guid ProjectGuid { get; }

        /// <summary>
        /// Gets the target project version.
        /// </summary>
        public string ProjectVersion { get; }

        /// <summary>
        /// Gets the target model geometry
        /// </summary>
        public uint ModelGeometry { get; }

        /// <summary>
        /// Gets an array with every loaded log and their variables data.
        /// </summary>
        public CloudLogData[] Logs { get; }


        /// <summary>
        /// Initializes a new instance of the CloudLogsInfo class
        /// </summary>
        /// <param name="deviceLogs">Device logs information</param>
        /// <param name="defaultUUID">Device UUID to be used by default</param>
        public CloudLogsInfo(DeviceLogs deviceLogs, ulong defaultUUID = 0)
        {
            Geolocation = deviceLogs.Geolocation.ToString();
            TimeZone = deviceLogs.Timezone;
            TimeZoneName = deviceLogs.TimeZoneName;
            DeviceTime = deviceLogs.DeviceTimeUTC;
            RetrievingTime = deviceLogs.RetrievingTimeUTC;
            TimeAdjustment = deviceLogs.TimeAdjustment;
            DeviceUUID = deviceLogs.Logs?.FirstOrDefault()?.DeviceUUID ?? defaultUUID;

            ProjectGuid = deviceLogs.ProjectGuid;
            ProjectVersion = deviceLogs.ProjectVersion;
            ModelGeometry = deviceLogs.ModelGeometry;

            Logs = deviceLogs.Logs?.Select(log => new CloudLogData(log)).ToArray();
        }
    }
}
