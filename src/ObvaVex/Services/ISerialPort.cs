using System.IO;

namespace ObvaVex.Services
{
    /// <summary>
    /// A serial port opened by the <see cref="ISerialService"/> of the platform
    /// </summary>
    public interface ISerialPort
    {
        int ReadBufferSize { get; set; }

        int WriteBufferSize { get; set; }

        int ReadTimeout { get; set; }

        int WriteTimeout { get; set; }

        bool IsOpen { get; }

        int BytesToRead { get; }

        /// <summary>
        /// Gets or sets the break signal state: while true the line is held in break
        /// </summary>
        bool BreakState { get; set; }

        Stream BaseStream { get; }

        void Open();

        void Close();

        bool ChangeSetting(int baudRate, Parity parity, int dataBits, StopBits stopBits);

        void Write(byte[] buffer, int offset, int count);

        int Read(byte[] buffer, int offset, int count);
    }
}
