using ObvaVex.Communication;
using Newtonsoft.Json;
using System;
using System.Xml;

namespace ObvaVex.Targeting.DataLogs
{
    /// <summary>
    /// Represents a single value sampled, along with its timestamp
    /// </summary>
    public class LogSample: IEquatable<LogSample>
    {
        /// <summary>
        /// Gets the sample timestamp, in UTC
        /// </summary>
        [JsonIgnore]
        public uint TimeStamp { get; }

        /// <summary>
        /// Gets the timestamp string, in XSD date time format
        /// adecuate for serializing in JSON files
        /// </summary>
        [JsonProperty("TimeStamp")]
        public string DateTimeUTC { get; }

        /// <summary>
        /// Gets the object value
        /// </summary>
        public object Value { get; }
        

        /// <summary>
        /// Initializes a new instance of the LogSample
        /// </summary>
        /// <param name="timeStamp">Sample timestamp</param>
        /// <param name="value">Sample value, or null for invalid sample due to power issues</param>
        public LogSample(uint timeStamp, object value)
        {
            Value = value;
            TimeStamp = timeStamp;

            var dateTime = CommUtils.FromDeviceTime(TimeStamp);
            DateTimeUTC = XmlConvert.ToString(dateTime, XmlDateTimeSerializationMode.Utc);
        }

        /// <summary>
        /// Gets the hash code for this object
        /// </summary>
        /// <returns>The hash code</returns>
        public override int GetHashCode() => (int)TimeStamp;

        /// <summary>
        /// Determines if the specified object equals this object
        /// </summary>
        /// <param name="obj">The object to check equality against</param>
        /// <returns>True if the specified object equals, False otherwise</returns>
        public override bool Equals(object obj)
        {
            var other = obj as LogSample;
            return other != null && Equals(other);
        }
    
        /// <summary>
        /// Determines if the specified object equals this object
        /// </summary>
        /// <param name="other">The object to check equality against</param>
        /// <returns>True if the specified object equals, False otherwise</returns>
        public bool Equals(LogSample other)
        {
            return other != null && this.TimeStamp == other.TimeStamp && object.Equals(this.Value, other.Value);
        }
    }
}
