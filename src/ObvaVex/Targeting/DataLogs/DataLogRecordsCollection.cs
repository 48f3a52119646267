using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ObvaVex.Targeting.DataLogs
{
    /// <summary>
    /// Collection of log records and respective timestamps
    /// </summary>
    public class DataLogRecordsCollection: IEnumerable<DataLogRecord>
    {
        /// <summary>
        /// Gets the correspondent timestamp for the specified record index.
        /// </summary>
        /// <param name="recordIndex">Record index</param>
        /// <returns>The stored timestamp</returns>
        public DataLogRecord this[uint recordIndex] 
        { 
            get => records[recordIndex]; 
        }

        /// <summary>
        /// Dictionary of log records and their timestamps
        /// </summary>
        private Dictionary<uint, DataLogRecord> records = new Dictionary<uint, DataLogRecord>();

        /// <summary>
        /// Initializes a new instance of the DataLogRecordsCollection class.
        /// </summary>
        public DataLogRecordsCollection()
        {}

        /// <summary>
        /// Adds the specified record to the collection.
        /// </summary>
        /// <param name="index">Record index</param>
        /// <param name="timestamp">Record timestamp</param>
        public void Add(uint index, uint timestamp, bool? powerOn = null, byte[] payload = null)
        {
            records.Add(index, new DataLogRecord(index, timestamp, powerOn, payload));
        }

        /// <summary>
        /// Gets an enumerator for this instance
        /// </summary>
        public IEnumerator<DataLogRecord> GetEnumerator() => records.Values.OrderBy(item => item.Index).GetEnumerator();

        /// <summary>
        /// Gets an enumerator for this instance
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => records.Values.OrderBy(item => item.Index).GetEnumerator();
    }


    /// <summary>
    /// Information about a data logging record.
    /// </summary>
    public class DataLogRecord
    {
        /// <summary>
        /// Gets the record index, in device memory.
        /// </summary>
        public uint Index { get; }
        
        /// <summary>
        /// Gets the Power-on state for this record.
        /// </summary>
        public bool? PowerOn { get; }

        /// <summary>
        /// Gets the timestamp for this record.
        /// </summary>
        public uint Timestamp { get; }

        /// <summary>
        /// Gets or sets the payload, which holds the variables data,
        /// or null if not read from device.
        /// </summary>
        public byte[] Payload { get; set; }
       

        /// <summary>
        /// Initializes a new instance of the DataLogRecord class, with 
        /// specified index, timestamp and power on.
        /// </summary>
        /// <param name="index">Record index</param>
        /// <param name="timestamp">Record timestamp</param>
        /// <param name="powerOn">Power-on (only for periodic logs) or null (otherwise)</param>
        /// <param name="payload">Data, or null if not specified</param>
        public DataLogRecord(uint index, uint timestamp, bool? powerOn = null, byte[] payload = null)
        {
            Index = index;
            PowerOn = powerOn;
            Timestamp = timestamp;
            Payload = payload;
        }
    }
}
