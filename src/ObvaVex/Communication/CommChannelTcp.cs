/*
 * Carries raw bytes over a TcpClient to a host and port taken from TcpCfg. Connect replaces any
 * previous client, applies fixed 2500 ms timeouts and connects with a bounded wait. Exceptions
 * from Send, Receive and connecting are turned into Err codes with CommErr detail. When a flag
 * file exists, Connect starts an in-memory text log of traffic and timing. Send, Receive and
 * SetReceiveTimeout append to that log, and Disconnect writes it to a per-day file and clears it.
 * GetConfiguration sends a fixed request, reads a 12-byte configuration and its extra data, and
 * sizes the buffers from the reported frame size.
 */
using System;
using System.Net.Sockets;
using ObvaVex.Utils;
using System.IO;
using System.Text;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Configuration for TCP interface.
    /// </summary>
    public class TcpCfg
    {
        private const string DEFAULT_HOSTNAME   = "localhost";
        /// <summary>
        /// Port used until callers assign HostPort.
        /// </summary>
        private const int DEFAULT_HOSTPORT      = 4122;

        /// <summary>
        /// Host name or IP address of the target device.
        /// </summary>
        public string HostName { get; set; }
        /// <summary>
        /// Host port for connection to be established.
        /// </summary>
        public int HostPort { get; set; }

        public TcpCfg()
        {
            HostName = DEFAULT_HOSTNAME;
            HostPort = DEFAULT_HOSTPORT;
        }
    }

    /// <summary>
    /// IEC62055 communication channel over TCP when used for modbus.
    /// </summary>
    public class CommChannelTcp : DisposableEntity, ICommChannel
    {
        /// <summary>
        /// Reported through TransmissionSpeed as 5 × 1024 × 1024 = 5,242,880. It is not used for
        /// any timing in this class.
        /// </summary>
        private const int SPEED_BPS     = 5 * 1024 * 1024;
        /// <summary>
        /// Floor for SetReceiveTimeout, and the timeout GetConfiguration applies before its
        /// exchange.
        /// </summary>
        private const int MIN_TIMEOUT   = 2500;
        private const int SEND_TIMEOUT  = 2500;
        private const int RECV_TIMEOUT  = 2500;
        private const int CONNECT_TIMEOUT = 2500;

        private const int SEND_RETRIES  = 0;

        // Whether to save serial log or not.
        private bool? allowLogSerial = null;
        /// <summary>
        /// Checks for the flag file only on first access, then caches the result for the lifetime
        /// of the instance.
        /// </summary>
        public bool AllowLogSerial => allowLogSerial?? (allowLogSerial = File.Exists(Constants.AllowLogSerial)).Value;

        /// <summary>
        /// Non-null only between a logged Connect and the next Disconnect. Send, Receive and
        /// SetReceiveTimeout append to it only while it exists.
        /// </summary>
        private StringBuilder LogCOM;
        private long timeStamp;

        /// <summary>
        /// GetStream is called again on each use of Stream. When Tcp is null, Stream is null and
        /// reading or writing through it throws.
        /// </summary>
        private TcpClient Tcp { get; set; } = new TcpClient();
        // Get the TCP stream
        private Stream Stream => Tcp?.GetStream();

        public TcpCfg TcpConfig { get; set; } = new TcpCfg();

        // Connect to target device.
        private bool ConnectTimeouted(TcpClient tcp, string host, int port, int timeout)
        {
            // Waits at most the timeout for the connect task and then reports the client's state,
            // so a timeout returns false rather than throwing. A socket error raised within the
            // wait arrives wrapped in AggregateException. It is rethrown bare so that Connect's
            // SocketException handler reports it.
            try
            {
                tcp.ConnectAsync(host, port).Wait(timeout);
            }
            catch (AggregateException e) when (e.InnerException is SocketException socketException)
            {
                // A refused or unreachable address is the connect error
                throw socketException;
            }

            return tcp.Client != null && tcp.Connected;
        }

        // Read from the TCP channel.
        private int StreamRead(byte[] buffer, int offset, int count)
        {
            // Can return fewer bytes than requested. Receive loops until the full count has
            // arrived.
            return Stream.Read(buffer, offset, count);
        }

        // Write to the TCP channel.
        private void StreamWrite(byte[] buffer, int offset, int count)
        {
            Stream.Write(buffer, offset, count);
        }

        // Creates a string with delta time since last call
        private string GetTimeStamp()
        {
            // Ticks are 100 ns units, so dividing by 10,000 gives milliseconds. For example,
            // 25,000,000 elapsed ticks print as "(2500) ". Each call also resets the baseline,
            // which is why Connect calls it once before logging starts.
            string s = "(" + ((DateTime.Now.Ticks - timeStamp) / 10000).ToString("D4") + ") ";
            timeStamp = DateTime.Now.Ticks;
            return s;
        }

        #region ICommChannel Members
        /// <inheritdoc />
        public CommConfiguration Config { get; set; }
        /// <inheritdoc />
        public int TransmissionSpeed => SPEED_BPS;
        /// <inheritdoc />
        public int SendTimeout => (Tcp == null || Tcp.Client == null) ? 0 : Tcp.SendTimeout;
        /// <inheritdoc />
        public int ReceiveTimeout => (Tcp == null || Tcp.Client == null) ? 0 : Tcp.ReceiveTimeout;

        /// <inheritdoc />
        public int SendBufferSize { get; set; }
        /// <inheritdoc />
        public int ReceiveBufferSize { get; set; }

        /// <inheritdoc />
        public bool Connected => Tcp != null && Tcp.Client != null && Tcp.Connected;
        /// <inheritdoc />
        public int Available
        {
            // Exceptions from the client, such as after its socket is closed, are swallowed and
            // read as 0 bytes available.
            get
            {
                if (Tcp == null)
                {
                    return 0;
                }

                int avail = 0;

                try
                {
                    avail = Tcp.Available;
                }
                catch { }

                return avail;
            }
        }

        public int SendRetries => SEND_RETRIES;
        public int MinReceiveTimeout => MIN_TIMEOUT;

        public int DevMaxFrameBufferSize { get; set; }
        public int ConnectionRetryCount { get; }

        /// <inheritdoc />
        public event EventHandler<ConnectionStatus> ConnectionStatusChanged;

        /// <inheritdoc />
        public Err Connect()
        {
            // Closes any earlier client and builds a new one, so repeated Connect calls do not
            // leak sockets. ConnectionStatusChanged fires only when no exception occurred and the
            // connect check passed.
            try
            {
                // Create TCP client
                Tcp?.Close();
                Tcp = new TcpClient();
                Tcp.ReceiveTimeout = RECV_TIMEOUT;
                Tcp.SendTimeout = SEND_TIMEOUT;

                // Obtain configurations.
                var config = TcpConfig;

                // Connect to host.
                // Se excedeu o tempo de conexão, lançar erro.
                if (!ConnectTimeouted(Tcp, config.HostName, config.HostPort, CONNECT_TIMEOUT))
                {
                    // Reached when the connect did not finish within CONNECT_TIMEOUT without
                    // throwing. "-" stands in for an exception message.
                    return CommErr.SetErr(Err.Tcp_Connect, "-");
                }

                // Log
                if (AllowLogSerial)
                {
                    // A fresh log per connection. It is written out and cleared by Disconnect.
                    LogCOM = new StringBuilder();
                    LogCOM.AppendLine(Environment.NewLine);
                    LogCOM.AppendLine("CONNECT!");
                    LogCOM.AppendLine(DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString()
                        + "/" + DateTime.Now.Day.ToString() + " " + DateTime.Now.Hour.ToString() + ":"
                        + DateTime.Now.Minute.ToString() + ":" + DateTime.Now.Second.ToString());
                    LogCOM.AppendLine(this.TcpConfig.HostName.ToString());
                    LogCOM.AppendLine(this.TcpConfig.HostPort.ToString());
                    LogCOM.AppendLine(Environment.NewLine);
                    GetTimeStamp();
                }
            }
            catch (TimeoutException e)
            {
                return CommErr.SetErr(Err.Tcp_ConnectTimeout, CONNECT_TIMEOUT, e.Message);
            }
            catch (SocketException e)
            {
                return CommErr.SetErr(Err.Tcp_Connect, e.Message);
            }
            catch (AggregateException e)
            {
                // Any other failure of the connect task is reported with its innermost exception
                // message.
                return CommErr.SetErr(Err.Tcp_Connect, e.GetBaseException().Message);
            }

            ConnectionStatusChanged?.Invoke(this, ConnectionStatus.Connected);

            return Err.Ok;
        }

        /// <inheritdoc />
        public Err Disconnect()
        {
            // Reading Stream calls GetStream, which throws when the client is not connected. The
            // empty catch lets the socket close below still run.
            try
            {
                // Close the stream for reading and writing.
                if (Stream != null)
                {
                    Stream.Close();
                }
            }
            catch { }

            // Close the socket connection.
            if (Tcp != null)
            {
                Tcp.Close();
                Tcp = null;
            }

            // Raised on every call, even when no client existed, and the method always returns Ok.
            ConnectionStatusChanged?.Invoke(this, ConnectionStatus.Disconnected);

            // LOG
            if (LogCOM != null)
            {
                if (!Directory.Exists(Constants.PathLogSerial))
                {
                    ObvaVex.Utils.DirectoryUtils.CreateSafe(Constants.PathLogSerial);
                }

                LogCOM.AppendLine(GetTimeStamp() + " DISCONNECT!");
                // Appends to one file per day, named from the year, month and day numbers without
                // zero padding. Sessions on the same day share a file.
                File.AppendAllText(System.IO.Path.Combine(Constants.PathLogSerial, "TCPIP" + "-" + DateTime.Now.Year.ToString()
                        + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString()) + ".log", LogCOM.ToString());
                LogCOM = null;
            }

            return Err.Ok;
        }

        /// <summary>
        /// Recreates the client with the previous receive timeout, or the default if none could be
        /// read, and reconnects. All failures are swallowed. It raises no status event and leaves
        /// the log as it is.
        /// </summary>
        public void Reset()
        {
            try
            {
                int? receiveTimeout = null;

                try
                {
                    receiveTimeout = Tcp?.ReceiveTimeout;
                    Tcp?.Close();
                }
                catch (Exception) { }

                Tcp = new TcpClient()
                {
                    ReceiveTimeout = receiveTimeout ?? RECV_TIMEOUT,
                    SendTimeout = SEND_TIMEOUT
                };

                ConnectTimeouted(Tcp, this.TcpConfig.HostName, this.TcpConfig.HostPort, CONNECT_TIMEOUT);
            }
            catch (Exception) { }
        }

        /// <inheritdoc />
        public Err Send(byte[] buffer)
        {
            return Send(buffer, 0, buffer.Length);
        }

        /// <inheritdoc />
        public Err Send(byte[] buffer, int offset, int count)
        {
            // Tcp is null after Disconnect or Dispose, until the next Connect or Reset.
            if (Tcp == null)
            {
                return Err.Tcp_NotConnected;
            }

            try
            {
                // LOG
                StreamWrite(buffer, offset, count);
                if (LogCOM != null)
                {
                    LogCOM.Append(Environment.NewLine);
                    // The log entry is written only after the write succeeds. It shows the sent
                    // slice as hex bytes separated by spaces.
                    LogCOM.Append(GetTimeStamp() + ">>" + BitConverter.ToString(buffer.Slice(offset, count)).Replace('-', ' ') + Environment.NewLine);
                }
            }
            catch (TimeoutException)
            {
                return CommErr.SetErr(Err.Tcp_SendTimeout,  Tcp.SendTimeout);
            }
            // Ignore IOException because the error could be caused from an expected remote disconnect
            catch (IOException)
            {
                return Err.Tcp_DropByHost;
            }
            catch (Exception ex)
            {
                return CommErr.SetErr(Err.Tcp_Send, count, ex.Message);
            }

            return Err.Ok;
        }

        /// <inheritdoc />
        public Err Receive(byte[] buffer, int count)
        {
            return Receive(buffer, 0, count);
        }

        /// <inheritdoc />
        public Err Receive(byte[] buffer, int offset, int count)
        {
            // Loops until exactly count bytes have arrived. For example, a request for 12 bytes
            // may be filled by reads of 8 and then 4. A count of 0 reads nothing and returns Ok.
            if (Tcp == null)
            {
                return Err.Tcp_NotConnected;
            }

            try
            {
                while (count > 0)
                {
                    int readBytes = StreamRead(buffer, offset, count);

                    // LOG
                    if (LogCOM != null)
                    {
                        LogCOM.Append(GetTimeStamp() + "<<" + BitConverter.ToString(buffer, offset, readBytes).Replace('-', ' ') + Environment.NewLine);
                    }

                    // A zero-byte read means the remote side closed the stream. The error carries
                    // the count still missing.
                    if (readBytes <= 0)
                    {
                        return CommErr.SetErr(Err.Tcp_SentNoBytes, count);
                    }

                    count -= readBytes;
                    offset += readBytes;
                }
            }
            catch(TimeoutException)
            {
                return CommErr.SetErr(Err.Tcp_ReceiveTimeout, Tcp.ReceiveTimeout);
            }
            catch (IOException ex) when ((ex.InnerException as SocketException)?.SocketErrorCode == SocketError.TimedOut)
            {
                return CommErr.SetErr(Err.Tcp_ReceiveTimeout, Tcp.ReceiveTimeout);
            }
            catch (Exception ex)
            {
                return CommErr.SetErr(Err.Tcp_Receive, count, ex.Message);
            }

            return Err.Ok;
        }

        /// <inheritdoc />
        public Err GetConfiguration(out byte[] extraData)
        {
            // Starts with an empty extra-data array, so callers get a non-null value even on
            // failure.
            extraData = new byte[0];

            Err err = Err.Ok;

            // Applies the 2500 ms minimum to the request–response exchange below.
            SetReceiveTimeout(MinReceiveTimeout);
            
            // Send get configuration request.
            byte[] buffer = new byte[] {
                0xff, 0xff, 0x00, 0x00
            };

            err = Send(buffer, 0, buffer.Length);
            if (err == Err.Ok)
            {
                // Receive get configuration response. (12 bytes len: sizeof CommConfiguration)
                buffer = new byte[12];
                err = Receive(buffer, 0, 12);

                if (err == Err.Ok)
                {
                    if (buffer.Length != 12)
                    {
                        return CommErr.SetErr(Err.Tcp_Receive, buffer.Length, "");
                    }

                    var config = new CommConfiguration(buffer);

                    // Receive extra data following the configuration.
                    err = Receive(config.TargetExtraData, config.TargetExtraData.Length);
                    if (err != Err.Ok)
                    {
                        return err;
                    }

                    Config = config;

                    // Both buffer sizes follow the device's reported frame size.
                    // CommChannelModbus.GetConfig later caps this at 256.
                    ReceiveBufferSize = config.TargetFrameSize;
                    SendBufferSize = config.TargetFrameSize;
                }
            }

            return err;
        }

        public void SetReceiveTimeout(int timeoutMs)
        {
            if(Tcp != null)
            {
                // Never goes below 2500 ms: a request of 1000 sets 2500, and 5000 sets 5000. With
                // no client it does nothing.
                Tcp.ReceiveTimeout = Math.Max(MIN_TIMEOUT, timeoutMs);

                if (LogCOM != null)
                {
                    LogCOM.Append(GetTimeStamp() + "SetReceiveTimeout: " + Tcp.ReceiveTimeout.ToString() + Environment.NewLine);
                }
            }
        }
        #endregion

        /// <summary>
        /// Closes the client without raising ConnectionStatusChanged and without writing the
        /// pending log.
        /// </summary>
        protected override void OnDispose()
        {
            if (Tcp != null)
            {
                Tcp.Close();
                Tcp = null;
            }

            base.OnDispose();
        }
    }
}
