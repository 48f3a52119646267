using ObvaVex.Utils;
using System;

namespace ObvaVex.Targeting.DataLogs.Headers
{
    public class GenericLogsHeader
    {
        //-------------------------------------------------------------------
        // Members
        //-------------------------------------------------------------------
        public byte Version { get; set; }

        // Pointer to the begin of the Log list
        public ushort HeaderLength { get; set; }

        // How many Logs are present in the memory
        public ushort LogsCount { get; set; }

        public uint LogsCRC { get; set; }
        public byte[] SpareBytes { get; set; }

        // This CRC covers all the above elements
        public ushort CRC { get; set; }
    }
}
