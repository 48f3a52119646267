using CsvHelper;
using CsvHelper.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace ObvaVex.Utils
{
    /// <summary>
    /// CSV utils (CsvHelper)
    /// </summary>
    public static class CsvUtils
    {
        /// <summary>
        /// Gets a new configuration with the settings shared by every CSV the application writes
        /// (invariant culture, so numbers and dates read the same everywhere)
        /// </summary>
        public static CsvConfiguration GetDefaultConfiguration()
        {
            // Records are mapped by their properties, never through constructor parameters (the CGI results take a Parameter)
            return new CsvConfiguration(CultureInfo.InvariantCulture) { ShouldUseConstructorParameters = args => false };
        }

        /// <summary>
        /// Writes the records to a CSV file, one row per record and one column per public property of the record's own type
        /// </summary>
        /// <param name="records">Records</param>
        /// <param name="path">Path of the file (overwritten), written in the configuration's encoding</param>
        /// <param name="configuration">CSV configuration</param>
        public static void ToCsv<T>(this IEnumerable<T> records, string path, CsvConfiguration configuration)
        {
            using (var writer = new StreamWriter(path, false, configuration.Encoding))
            using (var csv = new CsvWriter(writer, configuration))
            {
                csv.WriteRecords((IEnumerable)records);
            }
        }

        /// <summary>
        /// Writes the records as CSV text, one row per record and one column per public property of the record's own type
        /// </summary>
        /// <param name="records">Records</param>
        /// <param name="configuration">CSV configuration</param>
        public static string ToCsv<T>(this IEnumerable<T> records, CsvConfiguration configuration)
        {
            using (var writer = new StringWriter())
            {
                using (var csv = new CsvWriter(writer, configuration))
                {
                    csv.WriteRecords((IEnumerable)records);
                }
                return writer.ToString();
            }
        }

        /// <summary>
        /// Writes the records as CSV to a stream (left open), one row per record and one column per public property of the record's own type
        /// </summary>
        /// <param name="records">Records</param>
        /// <param name="stream">Stream, written in the configuration's encoding</param>
        /// <param name="configuration">CSV configuration; null for the default one</param>
        public static void ToCsv<T>(this IEnumerable<T> records, Stream stream, CsvConfiguration configuration)
        {
            configuration = configuration ?? GetDefaultConfiguration();
            using (var writer = new StreamWriter(stream, configuration.Encoding, 1024, true))
            using (var csv = new CsvWriter(writer, configuration))
            {
                csv.WriteRecords((IEnumerable)records);
            }
        }
    }
}
