using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Targeting;
using ObvaVex.Utils;
using System.Linq;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    /// <summary>
    /// "Represents a group of LogItems from the same VAI timestamp."
    ///
    /// The [TimestampGroup](ObvaVex.Commissioning.Mobile.UI.ViewModels.TimestampGroup.md) class is a derived class from [LogsForTimestamp](ObvaVex.Commissioning.Mobile.Services.LogsForTimestamp.md). It represents a timestamp and a collection of LogItems associated to that timestamp. It includes the `LogDescription` property, which stores a description of the related device log.
    /// </summary>
    public class TimestampGroup : LogsForTimestamp
    {
        /// <summary>
        /// "Gets the type of the associated LogItem. This is an alias of [LogItem.LogType](ObvaVex.Commissioning.Mobile.Services.LogItem.LogType.md)."
        ///
        /// This is an alias of the `LogItem.LogType` property.
        /// </summary>
        public int LogType => AssociatedLogs.FirstOrDefault()?.LogType ?? 0;
        /// <summary>
        /// "Gets the name of the device log that the associated LogItem represents. This is an alias of [LogItem.LogName](ObvaVex.Commissioning.Mobile.Services.LogItem.LogName.md)."
        ///
        /// This is an alias of the `LogItem.LogName` property.
        /// </summary>
        public string LogName => AssociatedLogs.FirstOrDefault()?.LogName ?? string.Empty;
        /// <summary>
        /// "Gets or sets the log description. Ex.: "TG_STAT2 - BackupHumidifierRunningStatus.""
        /// </summary>
        public string LogDescription { get; set; }
    }
}
