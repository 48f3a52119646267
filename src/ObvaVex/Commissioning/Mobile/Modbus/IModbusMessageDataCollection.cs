namespace ObvaVex.Modbus.Data
{
    /// <summary>
    /// The data carried by a Modbus message
    /// </summary>
    public interface IModbusMessageDataCollection
    {
        /// <summary>
        /// The data as sent on the wire
        /// </summary>
        byte[] NetworkBytes { get; }

        byte ByteCount { get; }
    }
}
