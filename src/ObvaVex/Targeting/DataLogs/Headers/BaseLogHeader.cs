namespace ObvaVex.Targeting.DataLogs.Headers
{
    public abstract class BaseLogHeader
    {
        public const int CRC_SIZE = 2;      // Crc of the whole Log Content
        public const int SPARE_BYTES_COUNT = 4;

        public LogHeaderInfo Info { get; set; }
        public ushort LogID { get; set; }   // specyfies index of log object
        public uint SamplesCount { get; set; }  // how many samples can be stored
        public uint SampleLength { get; set; }    // how long is every sample

        public uint CurrentSamplesCount { get; set; }
        public byte[] SpareBytes { get; set; }

        public ushort CRC { get; set; }  // CRC16 covering all the above properties

        public BaseLogHeader()
        {
        }
    }
}
