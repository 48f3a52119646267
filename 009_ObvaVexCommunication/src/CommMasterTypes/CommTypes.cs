namespace ObvaVex.Communication.CommMasterTypes
{
    /// <summary>
    /// Communication channel type
    /// </summary>
    public enum CommTypes
    {
        TcpIp,
        Serial,
        Bluetooth,
        Snapshot,
        GatewayModbus,
    }
}
