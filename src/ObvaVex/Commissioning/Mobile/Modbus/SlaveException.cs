using ObvaVex.Modbus.Message;
using System;
namespace ObvaVex.Modbus.IO
{
    /// <summary>
    /// The slave answered with an exception reply: the function code with its high bit set, then the exception code
    /// </summary>
    public class SlaveException : Exception
    {
        /// <summary>
        /// The exception reply
        /// </summary>
        public IModbusMessage Response { get; }

        public byte SlaveExceptionCode => Response.ProtocolDataUnit.Length > 1 ? Response.ProtocolDataUnit[1] : (byte)0;

        public SlaveException(IModbusMessage response)
            : base($"Modbus exception reply: function code 0x{response.FunctionCode:X2}, exception code {(response.ProtocolDataUnit.Length > 1 ? response.ProtocolDataUnit[1] : 0)}")
        {
            Response = response;
        }
    }
}
