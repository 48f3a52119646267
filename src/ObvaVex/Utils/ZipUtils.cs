using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;

namespace ObvaVex.Utils
{
    /// <summary>
    /// ZIP archive utils
    /// </summary>
    public static class ZipUtils
    {
        /// <summary>
        /// Result of an extraction
        /// </summary>
        public class ExtractResponse
        {
            /// <summary>
            /// True when every entry was extracted
            /// </summary>
            public bool Success { get; set; }
        }

        /// <summary>
        /// Extracts a ZIP file into a folder
        /// </summary>
        /// <param name="zipFile">Path of the .zip file</param>
        /// <param name="outFolder">Folder to extract into (created if needed)</param>
        /// <param name="password">Password of the entries, or null</param>
        public static ExtractResponse ExtractZipFile(string zipFile, string outFolder, string password = null)
        {
            using (var stream = File.OpenRead(zipFile))
            {
                return ExtractZipFile(stream, outFolder, password);
            }
        }

        /// <summary>
        /// Extracts a ZIP archive into a folder
        /// </summary>
        /// <param name="stream">Seekable stream holding the archive (left open)</param>
        /// <param name="outFolder">Folder to extract into (created if needed)</param>
        /// <param name="password">Password of the entries, or null</param>
        public static ExtractResponse ExtractZipFile(Stream stream, string outFolder, string password = null)
        {
            try
            {
                var fastZip = new FastZip { Password = password };
                fastZip.ExtractZip(stream, outFolder, FastZip.Overwrite.Always, null, null, null, false, false);
                return new ExtractResponse { Success = true };
            }
            catch (Exception)
            {
                return new ExtractResponse { Success = false };
            }
        }

        /// <summary>
        /// Adds a file to a ZIP archive being written, as an entry named after the file
        /// </summary>
        /// <param name="zipStream">Archive being written</param>
        /// <param name="filePath">Path of the file to add</param>
        public static void CompressFile(ZipOutputStream zipStream, string filePath)
        {
            var fileInfo = new FileInfo(filePath);
            var entry = new ZipEntry(ZipEntry.CleanName(fileInfo.Name))
            {
                DateTime = fileInfo.LastWriteTime,
                Size = fileInfo.Length
            };

            zipStream.PutNextEntry(entry);
            using (var fileStream = fileInfo.OpenRead())
            {
                fileStream.CopyTo(zipStream);
            }
            zipStream.CloseEntry();
        }
    }
}
