using System;

namespace ObvaVex.Communication.CommMasterTypes
{
    /// <summary>
    /// Device events ID to use when begining a session to
    /// prevent concurrent access to the resource
    /// </summary>
    [Flags]
    public enum EventIds : uint
    {
        /// <summary>
        /// Full download operation (Loading App or System Service App)
        /// </summary>
        Download = 1,
        /// <summary>
        /// Connection 
        /// </summary>
        Connection = 2,
        /// <summary>
        /// System Configuration (TimeZone)
        /// </summary>
        ApplyCfg = 4,
        /// <summary>
        /// Same as <see cref="ApplyCfg"/>: writing values to the master
        /// </summary>
        WriteToMaster = ApplyCfg
    }
}
