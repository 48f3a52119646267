/*
 * Declares serial port creation from line settings, listing of available ports, and per-instance
 * notification through a callback that takes port names.
 */
using System;

namespace ObvaVex.Services
{
    public interface ISerialService
    {

        ISerialPort CreatePort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits);

      
        string[] GetAvailablePorts(params string[] portsType);

       
        void BeginNotify(object instance, Action<string[]> callback);

        void EndNotify(object instance);
    }
}
