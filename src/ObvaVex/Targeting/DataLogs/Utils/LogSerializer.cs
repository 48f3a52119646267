/*
 * Exports collected device logs as CSV or JSON text, either returned as a string or written to a
 * file. The CSV path builds the text in memory with CsvHelper over a StringWriter, and the file
 * overload only saves that string. The JSON path first reshapes the logs into a CloudLogsInfo and
 * hands it to JsonUtils, with the formatted flag choosing which of its methods runs. The
 * DeviceLogs JSON overloads only wrap the CloudLogsInfo ones, so JSON changes belong in the
 * latter.
 */
using System.Linq;
using System.Text;
using ObvaVex.Targeting.DataLogs;
using CsvHelper;
using ObvaVex.Utils;
using System.IO;
using System.Globalization;
using Newtonsoft.Json;
using ObvaVex.Services;

namespace ObvaVex.Targeting.DataLogs.Utils
{
    public static class LogSerializer
    {
        /// <summary>
        /// Layout: four key/value rows of device-wide data and a blank row, then for each log four
        /// key/value rows, a blank row, a timestamp row, one row per variable and a closing blank
        /// row.
        /// </summary>
        public static string ToCSV( this DeviceLogs deviceLogs )
        {
            var csvContent = new StringBuilder();
            using( StringWriter stringWriter = new StringWriter( csvContent ) )
            {
                // Field formatting follows the current thread's culture, so the same logs can
                // render numbers and dates differently on another machine.
                using( CsvWriter csvWriter = new CsvWriter( stringWriter, CultureInfo.CurrentCulture ) )
                {
                    csvWriter.WriteField( "DeviceTime" );
                    csvWriter.WriteField( deviceLogs.DeviceTimeUTC );
                    csvWriter.NextRecord();

                    csvWriter.WriteField( "RetrievingTime" );
                    csvWriter.WriteField( deviceLogs.RetrievingTimeUTC );
                    csvWriter.NextRecord();

                    csvWriter.WriteField( "TimeAdjustment" );
                    csvWriter.WriteField( deviceLogs.TimeAdjustment );
                    csvWriter.NextRecord();

                    csvWriter.WriteField( "Geolocation" );
                    csvWriter.WriteField( deviceLogs.Geolocation );
                    csvWriter.NextRecord();

                    // Skip a line to separate from the following content
                    csvWriter.NextRecord();

                    foreach( var log in deviceLogs.Logs )
                    {
                        csvWriter.WriteField( "DeviceUUID" );
                        // X16 writes the 64-bit UUID as exactly 16 upper-case hex digits with
                        // leading zeros, e.g. 0x1F becomes 000000000000001F.
                        csvWriter.WriteField( log.DeviceUUID.ToString( "X16" ) );
                        csvWriter.NextRecord();

                        csvWriter.WriteField( "Name" );
                        csvWriter.WriteField( log.Name );
                        csvWriter.NextRecord();

                        csvWriter.WriteField( "ID" );
                        csvWriter.WriteField( log.ID );
                        csvWriter.NextRecord();

                        csvWriter.WriteField( "Kind" );
                        csvWriter.WriteField( log.Kind.ToString() );
                        csvWriter.NextRecord();

                        // Skip a line to separate from the following content
                        csvWriter.NextRecord();

                        // TimeStamps are equal for all the variables, so I take the ones of the first variable
                        csvWriter.WriteField( "Name/TimeStamp" );
                        // A log with no variables yields null here, and the row then holds only
                        // its label.
                        var timeStamps = log.Variables.FirstOrDefault()?.Samples.Select( item => item.DateTimeUTC ).ToArray();
                        if( timeStamps != null )
                        {
                            foreach( var timeStamp in timeStamps )
                            {
                                csvWriter.WriteField( timeStamp );
                            }
                        }
                        csvWriter.NextRecord();

                        foreach( var variable in log.Variables )
                        {
                            // Value cells line up with the timestamp row only by position.
                            csvWriter.WriteField( variable.Name );

                            foreach( var sample in variable.Samples )
                            {
                                // Null sample values become empty cells so that later cells keep
                                // their column.
                                csvWriter.WriteField( sample.Value ?? string.Empty );
                            }

                            csvWriter.NextRecord();
                        }

                        // Skip a line to separate from the following log
                        csvWriter.NextRecord();
                    }
                }
            }
            // Read only after both writers are disposed, which flushes whatever CsvWriter still
            // buffers into the StringBuilder.
            return csvContent.ToString();
        }
        public static void ToCSV( this DeviceLogs deviceLogs, string filePath )
        {
            var csvContent = ToCSV( deviceLogs );
            // WriteAllText replaces any existing file and writes UTF-8 without a byte order mark.
            System.IO.File.WriteAllText( filePath, csvContent );
        }

        public static string ToJson( this DeviceLogs deviceLogs, bool formatted = true )
        {
            return new CloudLogsInfo( deviceLogs, 0 ).ToJson( formatted );
        }
        public static void ToJson( this DeviceLogs deviceLogs, string filePath, bool formatted = true )
        {
            new CloudLogsInfo( deviceLogs, 0 ).ToJson( filePath, formatted );
        }
        
        public static string ToJson( this CloudLogsInfo cloudLogsInfo, bool formatted = true )
        {
            // True goes through JsonUtils.SerializeObject and false through JsonUtils.ToJson; the
            // file overload below keeps the same mapping.
            if( formatted )
            {
                return JsonUtils.SerializeObject( cloudLogsInfo );
            }
            else
            {
                return JsonUtils.ToJson( cloudLogsInfo );
            }
        }
        public static void ToJson( this CloudLogsInfo cloudLogsInfo, string filePath, bool formatted = true  )
        {
            if( formatted )
            {
                JsonUtils.SerializeObject( cloudLogsInfo, filePath );
            }
            else
            {
                JsonUtils.ToJson( cloudLogsInfo, filePath );
            }
        }
    }
}
