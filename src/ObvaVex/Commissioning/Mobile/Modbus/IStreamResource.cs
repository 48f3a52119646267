using System;
namespace ObvaVex.Modbus.IO
{
    /// <summary>
    /// The stream a Modbus master reads its responses from and writes its requests to
    /// </summary>
    public interface IStreamResource : IDisposable
    {
        /// <summary>
        /// The timeout value that means no timeout
        /// </summary>
        int InfiniteTimeout { get; }

        int ReadTimeout { get; set; }

        int WriteTimeout { get; set; }

        /// <summary>
        /// Drops what was received and not read yet
        /// </summary>
        void DiscardInBuffer();

        /// <summary>
        /// Reads <paramref name="count"/> bytes into <paramref name="buffer"/> from <paramref name="offset"/>; returns the number of bytes read
        /// </summary>
        int Read(byte[] buffer, int offset, int count);

        void Write(byte[] buffer, int offset, int count);
    }
}
