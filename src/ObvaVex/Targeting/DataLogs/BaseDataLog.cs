/*
 * Abstract base for data logs. It holds each log's memory offset, name and logged variables, while
 * subclasses supply sizes, identity, kind and the reading logic. Size is HeaderSize plus DataSize,
 * and subclasses read samples starting at MemoryOffset plus HeaderSize. Placement and size members
 * are excluded from JSON.
 */
using ObvaVex.Targeting.DataLogs.Headers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObvaVex.Targeting.DataLogs
{
    [JsonObject(ItemTypeNameHandling = TypeNameHandling.None)]
    public abstract class BaseDataLog
    {
        #region ctor
        public BaseDataLog()
        {
        }
        #endregion

        #region Private Members
        private readonly List<LoggedVariable> variables = new List<LoggedVariable>();
        #endregion

        #region Properties
        [JsonIgnore]
        public uint MemoryOffset { get; set; }
        public string Name { get; set; }
        [JsonIgnore]
        public uint Size => HeaderSize + DataSize;
        [JsonIgnore]
        public abstract uint DataSize { get; }
        public abstract ulong DeviceUUID { get; }
        [JsonIgnore]
        public abstract uint HeaderSize { get; }
        public abstract ushort ID { get; }
        public abstract LogKind Kind { get; }
        /// <summary>
        /// ToArray returns a copy, so callers change the list only through AddOrUpdateVariable.
        /// </summary>
        public LoggedVariable[] Variables => variables.ToArray();
        #endregion

        #region Methods
        public abstract bool TryCheckForUpdates(ReadLogData readDataFunc, long timeAdjustment, out string error);
        public void AddOrUpdateVariable(string name, DataKind dataKind, uint bitOffset, double factor = 1, int increment = 0)
        {
            // The name match is exact and case-sensitive. A matching entry has all four settings
            // overwritten, so omitting the optional arguments resets Factor to 1 and Increment to
            // 0.
            var var = variables.FirstOrDefault(item => item.Name.Equals(name));
            if (var == null)
            {
                var = new LoggedVariable(name);
                variables.Add(var);
            }
            var.DataKind = dataKind;
            var.BitOffset = bitOffset;
            var.Factor = factor;
            var.Increment = increment;
        }
        public abstract string UpdateData(ReadLogData readDataFunc, long timeAdjustment, bool cacheTimeStamp, uint timeStamp);
        #endregion
    }
}
