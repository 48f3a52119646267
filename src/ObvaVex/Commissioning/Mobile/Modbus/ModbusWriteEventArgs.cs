using ObvaVex.Modbus.Message;
using System;
namespace ObvaVex.Modbus.IO
{
    /// <summary>
    /// The message a <see cref="ModbusTransport"/> has just written to its stream
    /// </summary>
    public class ModbusWriteEventArgs : EventArgs
    {
        public IModbusMessage Message { get; }

        public ModbusWriteEventArgs(IModbusMessage message)
        {
            Message = message;
        }
    }
}
