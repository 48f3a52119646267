/*
 * Exposes an inner ICommChannel through the second-level interface without adding any framing.
 * Nearly every member forwards straight to the wrapped channel. It reports zero header and footer
 * sizes and a received message size of 0. Connect and Disconnect raise ConnectionStatusChanged
 * from this wrapper only when the inner call returns Ok. Disposing the wrapper disposes the inner
 * channel, so the wrapper owns it.
 */
using System;

namespace ObvaVex.Communication
{
    internal class CommChannelPassthrough : DisposableEntity, ICommChannel2ndLevel
    {
        private ICommChannel channel;

        public CommChannelPassthrough(ICommChannel innerChannel)
        {
            channel = innerChannel;
        }

        #region ICommChannel Members
        public CommConfiguration Config
        {
            get { return channel.Config; }
            set { channel.Config = value; }
        }
        public int TransmissionSpeed => channel.TransmissionSpeed;
        public int SendTimeout => channel.SendTimeout;

        public int ReceiveTimeout => channel.ReceiveTimeout;

        public int SendBufferSize
        {
            get { return channel.SendBufferSize; }
            set { channel.SendBufferSize = value; }
        }

        public int ReceiveBufferSize
        {
            get { return channel.ReceiveBufferSize; }
            set { channel.ReceiveBufferSize = value; }
        }

        public bool Connected => channel.Connected;
        public int Available => channel.Available;
        public int SendRetries => channel.SendRetries;
        public int MinReceiveTimeout => channel.MinReceiveTimeout;

        /// <summary>
        /// Kept on the wrapper itself rather than forwarded, so values set here never reach the
        /// inner channel.
        /// </summary>
        public int DevMaxFrameBufferSize { get; set; }
        public int ConnectionRetryCount => channel.ConnectionRetryCount;

        public event EventHandler<ConnectionStatus> ConnectionStatusChanged;

        /// <summary>
        /// Reports Connected to this wrapper's subscribers only when the inner connect succeeds.
        /// Events the inner channel raises are not forwarded.
        /// </summary>
        public Err Connect()
        {
            Err result = channel.Connect();
            if (result == Err.Ok)
            {
                ConnectionStatusChanged?.Invoke(this, ConnectionStatus.Connected);
            }
            return result;
        }

        public Err Disconnect()
        {
            Err result = channel.Disconnect();
            if (result == Err.Ok)
            {
                ConnectionStatusChanged?.Invoke(this, ConnectionStatus.Disconnected);
            }
            return result;
        }

        public void Reset()
        {
            channel.Reset();
        }

        public Err Send(byte[] buffer)
        {
            return channel.Send(buffer);
        }

        public Err Send(byte[] buffer, int offset, int count)
        {
            return channel.Send(buffer, offset, count);
        }

        public Err Receive(byte[] buffer, int count)
        {
            return channel.Receive(buffer, count);
        }

        public Err Receive(byte[] buffer, int offset, int count)
        {
            return channel.Receive(buffer, offset, count);
        }

        public Err GetConfiguration(out byte[] extraData)
        {
            return channel.GetConfiguration(out extraData);
        }

        public void SetReceiveTimeout(int timeoutMs)
        {
            channel.SetReceiveTimeout(timeoutMs);
        }
        #endregion

        public ICommChannel BaseChannel => channel;

        /// <summary>
        /// No bytes are added around the payload, so both sizes are 0.
        /// </summary>
        public int HeaderSize => 0;
        public int FooterSize => 0;

        public int GetReceivedMessageSize() => 0;

        /// <summary>
        /// The execution delay is applied as the inner channel's receive timeout, in milliseconds.
        /// </summary>
        public void SetExecutionDelay(int exeDelay)
        {
            channel.SetReceiveTimeout(exeDelay);
        }

        /// <summary>
        /// Has no effect. Frames pass through unchanged and carry no address.
        /// </summary>
        public void OverrideAddress(int overrideAddress)
        {
        }

        /// <summary>
        /// Disposes the inner channel as well, so it must not be used elsewhere once this wrapper
        /// is disposed.
        /// </summary>
        protected override void OnDispose()
        {
            if (channel != null)
            {
                channel.Dispose();
            }

            base.OnDispose();
        }
    }
}
