/*
 * Option bits for a full download. FullDownloadSettings turns on its one flag by default.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
    [Flags]
    public enum DownloadFlags
    {
        PersistentTableOnFlash = 1
    }
}
