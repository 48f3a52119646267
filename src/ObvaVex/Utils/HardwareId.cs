using System;
using System.Security.Cryptography;
using System.Text;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Plain stand-in of the host's hardware ids: the fingerprint is made from what the runtime
    /// tells of this machine (name, processor count, operating system).
    /// </summary>
    public static class HardwareId
    {
        /// <summary>
        /// Gets the hashed fingerprint of this machine
        /// </summary>
        public static string GetHashedFingerPrint()
        {
            var id = $"{Environment.MachineName}|{Environment.ProcessorCount}|{Environment.OSVersion}";
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(id)));
        }
    }
}
