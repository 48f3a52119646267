/*
 * Common 12-byte info block that opens each log header; Length is the whole header's byte count,
 * compared against received data.
 */
using ObvaVex.Targeting.DataLogs;
using System;

namespace ObvaVex.Targeting.DataLogs.Headers
{
    public class LogHeaderInfo
    {
        public const uint HEADER_INFO_LENGTH = 12;

        public ulong DeviceUUID { get; set; }
        public LogKind LogKind { get; set; }
        public byte Version { get; set; }
        public ushort Length { get; set; }
    }
}
