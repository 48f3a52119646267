/*
 * Offers no serial ports: creating a port returns null, the port list is empty, and change
 * notification neither registers nor unregisters callbacks.
 */
namespace ObvaVex.Services
{
    public class DefaultSerialService : ISerialService
    {
        public ISerialPort CreatePort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            return null;
        }

        public void BeginNotify(object instance, System.Action<string[]> callback)
        {
        }

        public void EndNotify(object instanc)
        {
        }

        public string[] GetAvailablePorts(params string[] portsType)
        {
            return new string[0];
        }
    }
}
