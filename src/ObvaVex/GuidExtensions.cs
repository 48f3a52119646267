using System;

namespace ObvaVex
{
    /// <summary>
    /// Extension methods of <see cref="Guid"/>
    /// </summary>
    public static class GuidExtensions
    {
        /// <summary>
        /// Gets if the guid is set (not <see cref="Guid.Empty"/>)
        /// </summary>
        public static bool IsValid(this Guid guid)
        {
            return guid != Guid.Empty;
        }
    }
}
