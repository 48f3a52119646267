using System;
using System.IO;
using System.Text;

namespace ObvaVex.Utils
{
    /// <summary>
    /// File utils: operations that report failure instead of throwing
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// Copies a file, creating the destination directory when needed
        /// </summary>
        /// <returns>true when the file was copied</returns>
        public static bool CopySafe(string source, string destination, bool overwriteIfExists = false)
        {
            try
            {
                DirectoryUtils.CreateDirIfNeeded(Path.GetDirectoryName(destination));
                File.Copy(source, destination, overwriteIfExists);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Moves a file, replacing the destination
        /// </summary>
        /// <returns>true when the file was moved</returns>
        public static bool MoveSafe(string source, string destination)
        {
            try
            {
                DirectoryUtils.CreateDirIfNeeded(Path.GetDirectoryName(destination));
                File.Move(source, destination, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes a file, read-only or not
        /// </summary>
        /// <returns>true when the file no longer exists</returns>
        public static bool DeleteSafe(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the text to a file, creating its directory when needed
        /// </summary>
        public static void WriteAllText(string path, string text, Encoding encoding = null)
        {
            DirectoryUtils.CreateDirIfNeeded(Path.GetDirectoryName(path));
            File.WriteAllText(path, text, encoding ?? Encoding.UTF8);
        }
    }
}
