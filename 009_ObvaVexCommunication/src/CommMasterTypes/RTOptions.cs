namespace ObvaVex.Communication.CommMasterTypes
{
    public enum RTOptions : byte
    {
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
        Signature
    }
}
