/*
 * Contract for a byte transport. It connects and disconnects, sends and receives buffers, exposes
 * its timing and size limits, and raises an event when the connection state changes.
 */
using System;
using ObvaVex.Communication.CommMasterTypes;

namespace ObvaVex.Communication
{
    public interface ICommChannel : IDisposable
    {
        event EventHandler<ConnectionStatus> ConnectionStatusChanged;
        CommConfiguration Config { get; set; }
        int TransmissionSpeed { get; }
        int SendTimeout { get; }
        int ReceiveTimeout { get; }
        int SendBufferSize { get; set; }
        int ReceiveBufferSize { get; set; }
        bool Connected { get; }
        int Available { get; }
        int SendRetries { get; }
        int MinReceiveTimeout { get; }
        int DevMaxFrameBufferSize { get; set; }
        int ConnectionRetryCount { get; }

        Err Connect();
        Err Disconnect();
        void Reset();

        Err Send(byte[] buffer);
        Err Send(byte[] buffer, int offset, int count);

        Err Receive(byte[] buffer, int offset, int count);
        Err Receive(byte[] buffer, int count);

        /// <summary>
        /// Returns channel-specific settings through an out byte array, together with the Err
        /// result.
        /// </summary>
        Err GetConfiguration(out byte[] extraData);

        /// <summary>
        /// Changes the receive wait at run time; ReceiveTimeout and MinReceiveTimeout can only be
        /// read.
        /// </summary>
        void SetReceiveTimeout(int timeoutMs);
    }
}
