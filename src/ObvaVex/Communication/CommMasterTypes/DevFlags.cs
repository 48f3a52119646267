using System;

namespace ObvaVex.Communication.CommMasterTypes
{
    /// <summary>
    /// Device flags, reflects the corrisponding of 
    /// Devince Runtime Settings
    /// </summary>
    [Flags]
    public enum DevFlags : uint
    {
        ConnectionSecurityEnabled = (1 << 0),
        BinarySecurityEnabled = (1 << 1),
        ConnectionSecurityChangeDisabled = (1 << 2),
        BinarySecurityChangeDisabled = (1 << 3),

        // Other names of the flags above
        FTIF_PASSWORD_INSERTED = ConnectionSecurityEnabled,
        FTIF_DEVICE_ACTIVE_SECURITY = BinarySecurityEnabled
    }
}
