/*
 * Adapts externally supplied callbacks to ICommChannel, so the whole transport lives in the
 * Delegates object given to InitDelegates. InitDelegates must come before Connect. Connect stores
 * the timeouts, calls Init and then Open, and raises Connected only when both succeed. Send and
 * Receive recheck IsConnected on every call and pass SendTimeout or ReceiveTimeout to the
 * callbacks. GetConfiguration runs the same request, 12-byte header and extra-data exchange as the
 * Bluetooth channel and also hands back the extra data.
 */
using System;

using ObvaVex.Utils;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Generic IO channel for Raspbery.
    /// </summary>
    public class CommChannelGenericIO : DisposableEntity, ICommChannel
    {
        /// <summary>
        /// Every default reports failure or no data, so with the defaults left in place Connect
        /// returns GeneriCIO_InitFail.
        /// </summary>
        public class Delegates
        {
            public Func<bool> Init =
                () => false;

            public Func<bool> Open =
                () => false;

            public Func<int, int, byte[]> Read =
                (count, timeout) => null;

            public Func<byte[], int, bool> Write =
                (data, timeout) => false;

            public Action Close =
                () => { };

            public Func<bool> IsConnected =
                () => false;

            /// <summary>
            /// While this default is in place, Available reports -1, unlike the 0 reported when no
            /// delegates are set.
            /// </summary>
            public Func<int> GetAvailableBytesToRead =
                () => -1;

            public Action Reset =
                () => { };
        }

        private const int WRITE_TIMEOUT = 3000;
        private const int READ_TIMEOUT = 3000;
        private const int SEND_RETRIES = 1;
        private const int TRANSMISSION_SPEED = 0;

        public CommConfiguration Config { get; set; }
        public int TransmissionSpeed => TRANSMISSION_SPEED;
        public int SendTimeout { get; private set; }
        public int ReceiveTimeout { get; private set; }
        public int SendBufferSize { get; set; }
        public int ReceiveBufferSize { get; set; }

        public bool Connected => (CustomDelegates == null) ? false :
            CustomDelegates.IsConnected();

        public int Available => (CustomDelegates == null) ? 0 :
            CustomDelegates.GetAvailableBytesToRead();

        /// <summary>
        /// Has no initializer and no setter, so it is always 0.
        /// </summary>
        public int ConnectionRetryCount { get; }
        public int SendRetries => SEND_RETRIES;
        public int MinReceiveTimeout => READ_TIMEOUT;

        public int DevMaxFrameBufferSize { get; set; }

        private Delegates CustomDelegates { get; set; }

        #region Connection

        public event EventHandler<ConnectionStatus> ConnectionStatusChanged;

        public void InitDelegates(Delegates delegates)
        {
            CustomDelegates = delegates;
        }

        public Err Connect(int readTimeout = READ_TIMEOUT, int writeTimeout = WRITE_TIMEOUT)
        {
            // The timeouts are stored before any check, so they change even when Connect then
            // fails.
            ReceiveTimeout = readTimeout;
            SendTimeout = writeTimeout;

            if (CustomDelegates == null)
                return Err.GeneriCIO_NoDelegates;

            if (!CustomDelegates.Init())
                return Err.GeneriCIO_InitFail;

            if (CustomDelegates.Open())
            {
                ConnectionStatusChanged?.Invoke(this, ConnectionStatus.Connected);
                return Err.Ok;
            }

            return Err.GeneriCIO_OpenFail;
        }

        public Err Connect() => Connect(READ_TIMEOUT, WRITE_TIMEOUT);

        public Err Disconnect()
        {
            if (CustomDelegates == null)
                return Err.GeneriCIO_NoDelegates;

            CustomDelegates.Close();

            ConnectionStatusChanged?.Invoke(this, ConnectionStatus.Disconnected);
            return Err.Ok;
        }

        public void Reset()
        {
            CustomDelegates?.Reset();
        }

        #endregion

        #region Communication

        public Err Send(byte[] buffer)
        {
            return Send(buffer, 0, buffer.Length);
        }

        public Err Send(byte[] buffer, int offset, int count)
        {
            if (CustomDelegates == null || !CustomDelegates.IsConnected())
                return Err.GeneriCIO_NotConnected;

            // Write receives only the offset..count range; a false result, including from the
            // default Write, gives GeneriCIO_Send.
            if (CustomDelegates.Write(buffer.Slice(offset, count), SendTimeout))
                return Err.Ok;

            return Err.GeneriCIO_Send;
        }

        public Err Receive(byte[] buffer, int count)
        {
            if (CustomDelegates == null || !CustomDelegates.IsConnected())
                return Err.GeneriCIO_NotConnected;

            var data = CustomDelegates.Read(count, ReceiveTimeout);

            // Read must return exactly count bytes. A null or short result is an error, and
            // nothing is copied into buffer.
            if (data == null || data.Length != count)
                return Err.GeneriCIO_Receive;

            // Copies to the start of buffer; the offset overload goes through a temporary array to
            // place the data elsewhere.
            Buffer.BlockCopy(data, 0, buffer, 0, count);

            return Err.Ok;
        }

        public Err Receive(byte[] buffer, int offset, int count)
        {
            // The temporary array leaves buffer untouched on failure; on success the data lands at
            // offset.
            byte[] data = new byte[count];

            Err err = Receive(data, count);
            if (err == Err.Ok)
                Buffer.BlockCopy(data, 0, buffer, offset, count);

            return err;
        }

        #endregion

        #region Configuration

        public Err GetConfiguration(out byte[] extraData)
        {
            extraData = new byte[0];
            Err err = Err.Ok;

            // Has no effect here because SetReceiveTimeout is empty, so the receive timeout stays
            // the one given to Connect.
            SetReceiveTimeout(MinReceiveTimeout);

            byte[] request = new byte[] { 0xFF, 0xFF, 0x00, 0x00 };
            err = Send(request, 0, request.Length);
            if (err == Err.Ok)
            {
                //różne ustawienie dla BRemote (timeout)
                byte[] responseInfo = new byte[12];
                err = Receive(responseInfo, 0, 12);
                if (err == Err.Ok)
                {
                    if (responseInfo.Length != 12)
                        return Err.GeneriCIO_Receive;

                    CommConfiguration config = new CommConfiguration(responseInfo);

                    byte[] targetExtraData = config.TargetExtraData;

                    err = Receive(targetExtraData, targetExtraData.Length);
                    // A failed extra-data read returns early and leaves Config and the buffer
                    // sizes unchanged.
                    if (err != Err.Ok)
                        return err;

                    Config = config;

                    ReceiveBufferSize = config.TargetFrameSize;
                    SendBufferSize = config.TargetFrameSize;

                    // extraData receives the array returned by TargetExtraData, the same property
                    // the extra bytes were read into.
                    extraData = config.TargetExtraData;
                }
            }

            return err;
        }

        public void SetReceiveTimeout(int timeoutMs)
        {
            //ignorowane po stronie CommChannelBRemote
        }

        #endregion
    }
}
