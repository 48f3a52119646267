using System;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Posix Zone Info
    /// </summary>
    public partial class PosixZoneInfo
    {
        /// <summary>
        /// Display name
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Posix
        /// </summary>
        public string Posix { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="displayName">Display name</param>
        /// <param name="posix">Posix</param>
        public PosixZoneInfo(string displayName, string posix)
        {
            if (string.IsNullOrEmpty(displayName))
            {
                throw new ArgumentNullException(nameof(displayName));
            }
            if (string.IsNullOrEmpty(posix))
            {
                throw new ArgumentNullException(nameof(posix));
            }
            DisplayName = displayName;
            Posix = posix;
        }
    }
}
