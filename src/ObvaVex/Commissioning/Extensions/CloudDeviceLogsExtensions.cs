using ObvaVex.Commissioning.DataModels;
using ObvaVex.Targeting;
using ObvaVex.Targeting.DataLogs;
using ObvaVex.Targeting.DataLogs.Utils;
using ObvaVex.Utils;
using System.Collections.Generic;
using System.Linq;

namespace ObvaVex.Commissioning.Extensions
{
    /// <summary>Specifies helper methods for encapsulate cloud specific operation logic</summary>
    public static class CloudDeviceLogsExtensions
    {
        /// <summary>Caches cloud log information for a later connection</summary>
        /// <param name="deviceLogs">DeviceLogs object to use for the operation.</param>
        /// <param name="commissioningInfo">CommissioningInfo object to use for the operation.</param>
        /// <param name="languageDatas">LanguageData object to use for the operation.</param>
        /// <param name="customPath">Directory where the files will be saved.</param>
        /// <param name="defaultUUID">Device UUID, this value will be used if no logs will be generated.</param>
        /// <param name="name">Device name information.</param>
        public static void CacheCloudLogsInfo(this DeviceLogs deviceLogs, 
            CommissioningInfo commissioningInfo,
            IEnumerable<LanguageData> languageDatas,
            string customPath = null,
            ulong defaultUUID = 0, string name = null)
            => CacheCloudLogsInfo(deviceLogs, commissioningInfo, new InternationalizationData() { Languages = languageDatas?.ToArray() }, customPath, defaultUUID, name);

        /// <summary>Caches cloud log information for a later connection</summary>
        /// <param name="deviceLogs">DeviceLogs object to use for the operation.</param>
        /// <param name="commissioningInfo">CommissioningInfo object to use for the operation.</param>
        /// <param name="internationalizationData">InternationalizationData object to use for the operation.</param>
        /// <param name="customPath">Directory where the files will be saved.</param>
        /// <param name="defaultUUID">Device UUID, this value will be used if no logs will be generated.</param>
        /// <param name="name">Device name information.</param>
        public static void CacheCloudLogsInfo(this DeviceLogs deviceLogs, CommissioningInfo commissioningInfo,
            InternationalizationData internationalizationData,
            string customPath = null, ulong defaultUUID = 0, string name = null)
        {
            //Create the LogsInfo object
            CloudLogsInfo logsInfo = new CloudLogsInfo(deviceLogs, defaultUUID);

            //Create directory
            string directory = PathUtils.Combine(customPath == null ? CommissioningConstants.LogQueueDirectory : PathUtils.Combine(CommissioningConstants.ApplicationDataDir, customPath));
            DirectoryUtils.CreateDirIfNeeded(directory);

            //Create the file path
            string filePath = PathUtils.Combine(directory, System.DateTime.UtcNow.ToString("yyyy-MM-dd-HH_mm_ss.fff") + "_0x" + logsInfo.DeviceUUID.ToString("X16"));

            //Save the JSON file
            string jsonPath = filePath + ".json";
            LogSerializer.ToJson(logsInfo, jsonPath, false);

            //Save the STC file
            string stcPath = filePath + ".stc";
            commissioningInfo?.Save(stcPath);

            //Save the STI18N file
            string stI18NPath = filePath + ".sti18n";
            internationalizationData?.Save(stI18NPath);

            //Save INI file
            string iniPath = filePath + ".ini";
            INIFile ini = new INIFile(null) { Encoding = System.Text.Encoding.UTF8 };

            //Add HEADER and Device UUID
            ini.Add("HEADER");
            ini.Add("HEADER", "DeviceUUID", logsInfo.DeviceUUID.ToString("X16"));
            ini.Add("HEADER", "ProjectGUID", commissioningInfo?.Info.Guid.ToString());
            ini.Add("HEADER", "ProjectCRC", commissioningInfo?.Info.Crc.ToString());
            ini.Add("HEADER", "DeviceName", name);

            ini.Save(iniPath);
        }
    }
}
