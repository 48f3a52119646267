/*
 * Ids for runtime options read and written through GetRTOption and SetRTOption.
 */
namespace ObvaVex.Communication.CommMasterTypes
{
    public enum RTOptions : byte
    {
        /// <summary>
        /// Byte values count up from zero in declaration order, so inserting a member here shifts
        /// every later id.
        /// </summary>
        BreakTasksMode,
        ControllerFeatures,
        AltBaudrate,
        OemInfo,
        ReplyToBroadCast,
        TimeUTC,
        CommissioningCrc,
        DisableConfigCheckOnSerial,
        DisableBroadCastOnSerial,
        ContainerInfo,
        LastErrorInfo,
        SnapShotNumber,
        Signature,

        // Other names of the options above
        DEVICE_SNAPSHOTINFO = SnapShotNumber,
        SYSTEM_ERROR_IN_HOLD = LastErrorInfo
    }
}
