namespace ObvaVex.Modbus.Message
{
    /// <summary>
    /// A Modbus message: the slave address followed by the protocol data unit
    /// </summary>
    public interface IModbusMessage
    {
        byte FunctionCode { get; set; }

        byte SlaveAddress { get; set; }

        ushort TransactionId { get; set; }

        /// <summary>
        /// The slave address and the protocol data unit, without checksum
        /// </summary>
        byte[] MessageFrame { get; }

        /// <summary>
        /// The function code and its data
        /// </summary>
        byte[] ProtocolDataUnit { get; }

        /// <summary>
        /// Fills the message from a received frame (slave address first, without checksum)
        /// </summary>
        void Initialize(byte[] frame);
    }
}
