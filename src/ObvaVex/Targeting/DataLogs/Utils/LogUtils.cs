/*
 * Parses the binary header of one device log once its common info block is known.
 * TryParseLogHeader checks length and CRC, then dispatches on the log kind to a private parser
 * reading fixed-offset fields with BitConverter. It returns null on success and a message
 * otherwise, leaving the out header null on every failure. Periodic headers reuse the event parser
 * and then read three more fields.
 */
using ObvaVex.Targeting.DataLogs.Headers;
using ObvaVex.Utils;
using System;
using System.Linq;
using ObvaVex.Targeting.Resources;

namespace ObvaVex.Targeting.DataLogs.Utils
{
    public static class LogUtils
    {
        public static string TryParseLogHeader( byte[] data, LogHeaderInfo headerInfo, out BaseLogHeader logHeader )
        {
            logHeader = null;

            // The whole header, info block included, must be exactly headerInfo.Length bytes; e.g.
            // 40 bytes received against 42 expected returns the size message.
            if( data.Length != headerInfo.Length )
            {
                // Impossible to parse Log header
                return string.Format( TargetingStrings.ReceivedNBytesInsteadOf, data.Length, headerInfo.Length );
            }

            // Check if the log information is correct
            var crc = BitConverter.ToUInt16( data.Skip( data.Length - 2 ).ToArray(), 0 );
            // The last two bytes hold a CRC16 of all preceding bytes; BitConverter reads them in
            // machine byte order.
            var _crc = new Crc16();
            var retBlockInfoCRC = _crc.ComputeChecksum( data.Take( data.Length - 2 ).ToArray(), 0 );
            if( crc != retBlockInfoCRC )
            {
                return string.Format( TargetingStrings.CRCErrorParsingLogHeader, headerInfo.LogKind );
            }


            // Parse specific Log header information, which begins on Offset 12 in data
            var headerData = data.Slice( 12, (int)headerInfo.Length - 12 );
            switch( headerInfo.LogKind )
            {
                case LogKind.Periodic:
                    logHeader = ParsePeriodicLogHeader( headerData );
                    break;
                case LogKind.Event:
                    logHeader = ParseEventLogHeader( headerData );
                    break;
                case LogKind.Alarm:
                    logHeader = ParseAlarmLogHeader( headerData );
                    break;
                // Unknown kinds return before logHeader is set, so it stays null.
                default:
                    return string.Format( TargetingStrings.LogKindNotValid, headerInfo.LogKind );
            }

            // Info and the received CRC are attached only after a kind-specific parse.
            logHeader.Info = headerInfo;
            logHeader.CRC = crc;
            return null;
        }

        private static PeriodicLogHeader ParsePeriodicLogHeader( byte[] data )
        {
            var header = new PeriodicLogHeader( ParseEventLogHeader( data ) );
            // Event fields fill bytes 0 to 17 of the kind-specific data (2+4+4+4+4), so periodic
            // fields sit at 18, 22 and 26 and need at least 30 bytes; shorter data makes
            // BitConverter throw instead of returning a message.
            int offset = 18;

            header.SampleTime = BitConverter.ToUInt32( data, offset ); offset += 4;
            header.StartLogTime = BitConverter.ToUInt32( data, offset ); offset += 4;
            header.LastLogTime = BitConverter.ToUInt32( data, offset );

            return header;
        }

        private static EventLogHeader ParseEventLogHeader( byte[] data )
        {
            var header = new EventLogHeader();
            int offset = 0;

            header.LogID = BitConverter.ToUInt16( data, offset ); offset += 2;
            header.SamplesCount = BitConverter.ToUInt32( data, offset ); offset += 4;
            header.SampleLength = BitConverter.ToUInt32( data, offset ); offset += 4;
            header.CurrentSamplesCount = BitConverter.ToUInt32( data, offset ); offset += 4;
            header.LastSampleIndex = BitConverter.ToUInt32( data, offset );
            // Spare bytes are not read from data; they are four zero bytes.
            header.SpareBytes = new byte[4]; offset += 4;

            return header;
        }

        private static AlarmLogHeader ParseAlarmLogHeader( byte[] data )
        {
            var header = new AlarmLogHeader();
            int offset = 0;

            // Alarm headers end after CurrentSamplesCount at byte 14 and have no LastSampleIndex.
            header.LogID = BitConverter.ToUInt16( data, offset ); offset += 2;
            header.SamplesCount = BitConverter.ToUInt32( data, offset ); offset += 4;
            header.SampleLength = BitConverter.ToUInt32( data, offset ); offset += 4;
            header.CurrentSamplesCount = BitConverter.ToUInt32( data, offset ); offset += 4;
            header.SpareBytes = new byte[4]; offset += 4;

            return header;
        }
    }
}
