using ObvaVex.Targeting.DataLogs.Utils;
using ObvaVex.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObvaVex.Targeting.DataLogs
{
    /// <summary>
    /// Represents a variable that was logged
    /// </summary>
    public class LoggedVariable
    {
        /// <summary>
        /// Gets the variable data kind
        /// </summary>
        [JsonIgnore]
        public DataKind DataKind { get; set; }

        /// <summary>
        /// Gets the variable name
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the varable bit offset inside log record
        /// </summary>
        [JsonIgnore]
        public uint BitOffset { get; set; }

        /// <summary>
        /// Gets the variable factor, stored in commissioning file
        /// </summary>
        [JsonIgnore]
        public double Factor { get; set; }

        /// <summary>
        /// Gets the variable increment, stored in commissioning file
        /// </summary>
        [JsonIgnore]
        public int Increment { get; set; }

        /// <summary>
        /// Gets the array of samples that were record
        /// </summary>
        public LogSample[] Samples
        {
            get
            {
                return samples.ToArray();
            }
        }

        /// <summary>
        /// List of variable samples
        /// </summary>
        private readonly List<LogSample> samples = new List<LogSample>();


        /// <summary>
        /// Initializes a new instance of the LoggedVariable with specified name.
        /// </summary>
        /// <param name="name">Variable name</param>
        public LoggedVariable(string name)
        {
            Name = name;
        }


        /// <summary>
        /// Adds the next sample, that is parsed from the specified record data.
        /// </summary>
        /// <param name="timeStamp">Sample timestamp</param>
        /// <param name="recordData">Log record payload</param>
        /// <param name="bitCount">amount of bits to be read from record data</param>
        public void AddSample(uint timeStamp, byte[] recordData, int bitCount)
        {
            object value = null;

            if (recordData != null)
            {
                var union = new ValueUnion();

                if ((DataKind == DataKind.REAL || DataKind == DataKind.LREAL) && Factor != 1)
                {
                    // Value should be parsed with math function.
                    int byteSize = Math.Max(1, bitCount / 8);
                    var data = recordData.Slice((int)BitOffset / 8, byteSize).ToArray();

                    switch (byteSize)
                    {
                        case 1:
                            union = new ValueUnion((float)((sbyte)data[0] * Factor + Increment));
                            break;
                        case 2:
                            union = new ValueUnion((float)(BitConverter.ToInt16(data, 0) * Factor + Increment));
                            break;
                        case 4:
                            union = new ValueUnion((float)(BitConverter.ToInt32(data, 0) * Factor + Increment));
                            break;
                        case 8:
                            union = new ValueUnion(BitConverter.ToInt64(data, 0) * Factor + Increment);
                            break;
                    }
                }
                else
                {
                    // Convert raw value.
                    int byteSize = Math.Max(1, (int)DataKind.GetSizeBit() / 8);
                    var data = recordData.Slice((int)BitOffset / 8, byteSize).ToArray();
                    var bitSelector = (byte)(1 << (int)BitOffset % 8);

                    union = DataTypeConverter.ConvertBytes(data, DataKind, bitSelector);
                }

                value = union.ToObject(DataKind);
            }
            
            AddSample(new LogSample(timeStamp, value));
        }

        /// <summary>
        /// Add a sample in the correct position inside the collection.
        /// </summary>
        /// <param name="sample">Log sample</param>
        private void AddSample(LogSample sample)
        {
            var index = samples.IndexOf(item => sample.TimeStamp < item.TimeStamp);
            if (index != -1)
            {
                samples.Insert(index, sample);
            }
            else
            {
                samples.Add(sample);
            }
        }
    }
}
