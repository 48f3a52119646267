using ObvaVex.Modbus.Message;
using System;
using System.IO;
namespace ObvaVex.Modbus.IO
{
    /// <summary>
    /// Sends a request on a <see cref="IStreamResource"/> and reads its response, one exchange at a time;
    /// the framing (MBAP or RTU) is done by the derived class
    /// </summary>
    public abstract class ModbusTransport : IDisposable
    {
        private readonly object syncLock = new object();

        /// <summary>
        /// Occurs when a request has been written to the stream
        /// </summary>
        public event EventHandler<ModbusWriteEventArgs> WriteExecuted;

        public IStreamResource StreamResource { get; }

        protected ModbusTransport(IStreamResource streamResource)
        {
            StreamResource = streamResource ?? throw new ArgumentNullException(nameof(streamResource));
        }

        /// <summary>
        /// Sends <paramref name="request"/> and returns the response read into a new <typeparamref name="T"/>.
        /// Throws <see cref="SlaveException"/> on an exception reply, <see cref="IOException"/> on a wrong frame,
        /// and the stream's exception on a timeout; after a failure the stream's input is discarded.
        /// </summary>
        public T UnicastMessage<T>(IModbusMessage request) where T : IModbusMessage, new()
        {
            lock (syncLock)
            {
                T response = new T();
                byte[] frame;
                try
                {
                    Write(request);
                    WriteExecuted?.Invoke(this, new ModbusWriteEventArgs(request));
                    frame = ReadResponse(request, response);
                    if (frame[0] != request.SlaveAddress || (frame[1] & 0x7F) != request.FunctionCode)
                    {
                        throw new IOException($"Unexpected response: slave {frame[0]}, function code {frame[1]}");
                    }
                }
                catch (Exception)
                {
                    StreamResource.DiscardInBuffer();
                    throw;
                }
                if ((frame[1] & 0x80) != 0)
                {
                    var error = new ModbusMessage();
                    error.Initialize(frame);
                    throw new SlaveException(error);
                }
                response.Initialize(frame);
                return response;
            }
        }

        /// <summary>
        /// Writes the framed request
        /// </summary>
        protected abstract void Write(IModbusMessage request);

        /// <summary>
        /// Reads the response frame: slave address and protocol data unit, without the framing
        /// </summary>
        protected abstract byte[] ReadResponse(IModbusMessage request, IModbusMessage response);

        /// <summary>
        /// Reads exactly <paramref name="count"/> bytes
        /// </summary>
        protected byte[] ReadBytes(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = StreamResource.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("The stream ended");
                }
                read += n;
            }
            return buffer;
        }

        public void Dispose()
        {
            StreamResource.Dispose();
        }
    }
}
