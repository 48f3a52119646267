using System;

namespace ObvaVex.Communication.CommMasterTypes
{
    /// <summary>
    /// The Result Values that can be read from an IDE semaphore
    /// </summary>
    [Flags]
    public enum SemaphoreIds : uint
    {
        Download = (uint)EventIds.Download,
        ApplyCfg = (uint)EventIds.ApplyCfg
    }
}
