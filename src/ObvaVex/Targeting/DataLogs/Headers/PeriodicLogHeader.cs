using System.Linq;

namespace ObvaVex.Targeting.DataLogs.Headers
{
    public class PeriodicLogHeader : EventLogHeader
    {
        // Time between two stamps inside log
        public uint SampleTime { get; set; }
        // Timestamp (seconds from the Start Date of the device ) of the first and last log sample 
        public uint StartLogTime { get; set; }
        public uint LastLogTime { get; set; }

        public PeriodicLogHeader() : base()
        {
        }

        public PeriodicLogHeader( EventLogHeader header ) : this()
        {
            this.Info = header.Info;
            this.LogID = header.LogID;
            this.SamplesCount = header.SamplesCount;
            this.SampleLength = header.SampleLength;
            this.CurrentSamplesCount = header.CurrentSamplesCount;
            this.LastSampleIndex = header.LastSampleIndex;
            this.SpareBytes = header.SpareBytes;
            this.CRC = header.CRC;
        }
    }
}
