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
        BluetoothLeModbus,

        // Other names of the types above
        SSCP = TcpIp,
        SerialModbus = Serial,
        BluetoothLe = Bluetooth,
        LocalSnapshot = Snapshot,
    }
}
