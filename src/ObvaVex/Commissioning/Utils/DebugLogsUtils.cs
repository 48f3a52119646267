/*
 * Collects debug text in one shared static buffer through Write and WriteLine; Save then writes
 * that buffer to a new file named with the current UTC time, clears it, and deletes older log
 * files. Save swallows any exception.
 */
using ObvaVex.Utils;
using System;
using System.IO;
using System.Text;

namespace ObvaVex.Commissioning.Utils
{
    /// <summary>Manager for Debug Logs of the application</summary>
    public static class DebugLogsUtils
    {
        private static StringBuilder sb = new StringBuilder();

        /// <summary>Appends a string to the logger</summary>
        /// <param name="message">Logging message</param>
        public static void Write(string message)
        {
            sb.Append(message);
        }

        /// <summary>Appends a value to the logger</summary>
        /// <param name="message">Logging message</param>
        public static void WriteLine(string message)
        {
            sb.AppendLine(message);
        }

        /// <summary>Saving log file to the disk</summary>
        public static void Save()
        {
            try
            {
                if (!Directory.Exists(CommissioningConstants.DebugLogsDir)) { Directory.CreateDirectory(CommissioningConstants.DebugLogsDir); }

                // The round-trip "o" timestamp with colons removed gives a valid file name whose
                // text sorts in time order.
                FileUtils.WriteAllText((PathUtils.Combine(CommissioningConstants.DebugLogsDir, string.Format("Log_{0:o}.log", DateTime.UtcNow).Replace(":", string.Empty))), sb.ToString());

                // A name stamped one day earlier is used as the cutoff; any file whose path sorts
                // before it is deleted below.
                string lastLogName = PathUtils.Combine(CommissioningConstants.DebugLogsDir, string.Format("Log_{0:o}.log", DateTime.UtcNow.AddDays(-1)).Replace(":", string.Empty));
                // If the write above throws, this step is skipped, so the text stays buffered for
                // the next Save.
                sb.Clear();

                foreach (var path in Directory.GetFiles(CommissioningConstants.DebugLogsDir))
                {
                    if (String.Compare(path, lastLogName) < 0)
                    {
                        FileUtils.DeleteSafe(path);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
