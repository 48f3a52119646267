/*
 * Bit flags for the IDE features a controller allows: single-bit capabilities, preset combinations
 * of them, and further single bits above the presets.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
    /// <summary>
    /// Controller supported IDE Features
    /// </summary>
    [Flags]
    public enum ControllerFeatures : ushort
    {
        ControllerCanGetInfo = 0x0001,
        ControllerCanGetTaskInfo  = 0x0002,
        ControllerCanGetStatus = 0x0004,
        ControllerCanWatch = 0x0008,
        ControllerCanSetValues = 0x0010,
        ControllerCanDebug = 0x0020,
        ControllerCanDownload = 0x0040,
        ControllerCanUpload = 0x0080,
        ControllerCanAlterSecurity = 0x0100,
        ControllerCanProfile = 0x0200,

        /// <summary>
        /// All sixteen bits are set, so this value also covers the higher bits such as
        /// RuntimeAttachment and MatrixInfoRetrieval, as do the aliases that point to it.
        /// </summary>
        ControllerIsGod = 0xFFFF,
        /// <summary>
        /// The five read, watch and set bits give 0x001F. Adding ControllerCanDebug makes the
        /// debugger preset 0x003F, and HasFlag is true for each bit in it.
        /// </summary>
        ControllerIsCommissioning = ControllerCanGetInfo | ControllerCanGetTaskInfo | ControllerCanGetStatus | ControllerCanWatch | ControllerCanSetValues,
        ControllerIsDebugger = ControllerIsCommissioning | ControllerCanDebug,
        ControllerIsDownloader = ControllerCanGetInfo | ControllerCanDownload,
        SToneIDE = ControllerIsGod,
        SToneMobile = ControllerIsCommissioning | ControllerCanDownload,
        Spark = SToneMobile,
        ApplicaDesktop = ControllerIsCommissioning,
        RuntimeAttachment = 0x0400,
        TargetDumpSupport = 0x0800,
        CustomSnapshotSupport = 0x1000,
        CurrentInstancesDowload = 0x2000,
        MatrixInfoRetrieval = 0x4000
    }
}
