/*
 * Turns an unhandled exception into a text file in a CrashLogsQueue folder under the documents
 * directory. The report begins with any device lines from LogInfos/logInfos.nfo. It then adds the
 * event arguments and the exception, followed by any extra details. The file name combines the
 * local time to the second with a user id and a device id taken from that info file.
 */
using ObvaVex.Utils;
using System;
using System.IO;
using System.Text;

namespace ObvaVex.Mobile.Helpers
{        
    public class LogFileGenerator
    {

        // Handler to catch unhandled exceptions and create a log file
        public static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Plain UnhandledExceptionEventArgs and a null MoreDetails both become an empty array,
            // so the details section is simply skipped.
            var moreDetails = (e as DetailedUnhandledExceptionEventArgs)?.MoreDetails ?? new string[] { };

            var directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var queueDirectory = PathUtils.Combine(directoryPath, "CrashLogsQueue");
            var logInfoPath = PathUtils.Combine(directoryPath, "LogInfos", $"logInfos.nfo");
            if (!Directory.Exists(queueDirectory))
            {
                Directory.CreateDirectory(queueDirectory);
            }            
            // When the info file is missing or empty, deviceId stays empty and userId stays null,
            // which gives a name like log_<time>__.txt.
            var deviceId = "";

            var lines = default(string[]);
            var exceptionMessageBuilder = new StringBuilder();

            if (File.Exists(logInfoPath))
            {
                var deviceInfo = File.ReadAllLines(logInfoPath);
                lines = deviceInfo;
                if (lines != null && lines.Length > 0)
                {
                    var infoDevice = lines[0].Split(':');
                    // The first line must hold exactly one colon. "Id:abc" yields "abc", while
                    // "a:b:c" or a line with no colon yields null.
                    deviceId = infoDevice.Length == 2 ? infoDevice[1] : null;
                    if (string.IsNullOrEmpty(deviceId))
                    {
                        // This random id is created per crash, so reports written without a stored
                        // id do not share a device id.
                        deviceId = Guid.NewGuid().ToString();
                    }

                    exceptionMessageBuilder.AppendLine("Device Informations:");
                    lines.ForEach(i =>
                    {
                        exceptionMessageBuilder.AppendLine(i);
                    });

                    exceptionMessageBuilder.AppendLine();
                }
            }            

            exceptionMessageBuilder.AppendLine(e.ToString());
            exceptionMessageBuilder.AppendLine(e.ExceptionObject.ToString());


            if (moreDetails.Length > 0)
            {
                exceptionMessageBuilder.AppendLine();
                exceptionMessageBuilder.AppendLine("More Details:");                
                moreDetails.ForEach(s =>
                {
                    exceptionMessageBuilder.AppendLine(s);
                });
            }

            // The second line of the info file, if there is one, is used as the user id in the
            // file name.
            var userId = lines != null && lines.Length > 1 ? lines[1] : null;
            
            var fileName = string.Format("log_{0:yyyy-MM-dd_HH-mm-ss}_{1}_{2}.txt", DateTime.Now, userId, deviceId);
            var fullFileName = PathUtils.Combine(queueDirectory, fileName); 
            
            //Check if an exception was already reported in the same second (we don't want to report the same thing multiple times)
            if (!File.Exists(fullFileName))
            {
                using (StreamWriter sw = File.CreateText(fullFileName))
                {
                    sw.Write(exceptionMessageBuilder.ToString());
                }
            }
        }
    }
}
