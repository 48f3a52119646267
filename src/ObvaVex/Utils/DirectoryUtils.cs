using System;
using System.IO;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Directory utils
    /// </summary>
    public static class DirectoryUtils
    {
        /// <summary>
        /// Creates the directory
        /// </summary>
        /// <returns>true when the directory exists afterwards</returns>
        public static bool CreateSafe(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the directory if a path is given and it does not exist
        /// </summary>
        public static void CreateDirIfNeeded(string path)
        {
            if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                Directory.CreateDirectory(path);
        }
    }
}
