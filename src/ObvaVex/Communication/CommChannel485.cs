/*
 * Drives a serial port as an RS-485 channel. ConnectEx (or Connect) builds the port from
 * SerialConfig through the IoC serial service, applies timeouts and buffer sizes, opens it and
 * raises ConnectionStatusChanged. Send, Receive and GetConfiguration then exchange bytes, and
 * Disconnect or Dispose close the port. Send and Receive share Microtimer: each chunk read
 * restarts it, and Send sleeps until the inter-frame delay has passed since the last received
 * byte; that delay is computed from baud rate, parity and stop bits. When the AllowLogSerial
 * marker file exists, traffic is collected in LogCOM with millisecond gaps and appended to a daily
 * file on Disconnect. Most failures are caught and either returned as Err values or traced.
 */
using System;
using System.Diagnostics;
using ObvaVex.Services;
using ObvaVex.Utils;
using System.IO;
using System.Text;
using System.Timers;
namespace ObvaVex.Communication
{
    /// <summary>
    /// Canale RS-485. Rappresenta la porta seriale, da usare per una comunicazione RS-485.
    /// </summary>
    class CommChannel485 : DisposableEntity, ICommChannel
    {
        #region Private Fields

        /// <summary>
        /// Lower bound for the inter-frame delay in microseconds; CalculateInterFrameDelay never
        /// goes below it, so at high baud rates the wait stays at 2000 µs.
        /// </summary>
        private const long MIN_INTERFRAME_DELAY = 2000;  // in microsecondi => 2 ms.
        /// <summary>
        /// Floor applied by SetReceiveTimeout and exposed as MinReceiveTimeout; GetConfiguration
        /// reads the device reply with this timeout.
        /// </summary>
        private const int MIN_TIMEOUT = 500; // in millisecondi
        /// <summary>
        /// Default write timeout that Connect passes to ConnectEx.
        /// </summary>
        private const int SEND_TIMEOUT = 500; // in millisecondi
        /// <summary>
        /// Default read timeout that Connect passes to ConnectEx.
        /// </summary>
        private const int RECV_TIMEOUT = 500; // in millisecondi

        private const int SEND_RETRIES = 0;

        /// <summary>
        /// Measures the time since bytes were last received: Receive restarts it on every chunk and
        /// stops it on failure, and Disconnect stops it. Send waits only while it runs, so the
        /// first send after connecting or after a failed read goes out at once.
        /// </summary>
        private MicroStopwatch Microtimer { get; } = new MicroStopwatch();
        /// <summary>
        /// Recomputed from the serial settings by ConnectEx, and by ChangeSetting while a port
        /// exists; starts at the 2000 µs minimum.
        /// </summary>
        private long interFrameDelayInMicroSeconds = MIN_INTERFRAME_DELAY;

        /// <summary>
        /// Null until AllowLogSerial is first read, then holds the cached result for the life of
        /// the instance.
        /// </summary>
        private bool? allowLogSerial; //this is for log COM port

        private ObvaVex.Services.ISerialPort SerialPort { get; set; }
        public bool AllowLogSerial
        {
            get
            {
                // The marker file is checked only once per instance, so creating or deleting it
                // later has no effect here.
                if (!allowLogSerial.HasValue)
                {
                    allowLogSerial = File.Exists(Constants.AllowLogSerial);
                }
                return allowLogSerial.Value;
            }
        }
        #endregion

        /// <summary>
        /// Evento associato al cambiamento dello stato della porta seriale.
        /// </summary>
        public event EventHandler<ConnectionStatus> ConnectionStatusChanged;

        #region Public Methods

        /// <summary>
        /// Apre la porta di comunicazione COM associata (con i parametri seriali salvati internamente).
        /// ATTENZIONE! Connect apre la porta con un Timeout di 500 ms e come BaudRate quello associato alla COM.
        /// </summary>
        public Err ConnectEx(int readTimeout = RECV_TIMEOUT, int writeTimeout = SEND_TIMEOUT)
        {
            if (SerialPort != null)
            {
                // La porta è ancora aperta, ma in principio non dovremmo finire in questo stato.
                // In questo caso si chiude la porta esistente, individuando il problema.

                Disconnect();
                CommTrace.Trace(this, "Caution: serial already open, this should never happen !!");
            }

            // ArgumentOutOfRangeException is caught before ArgumentException, which it derives
            // from, so it keeps its own error code. If Open fails, the port object stays assigned
            // but closed and no event is raised; the next ConnectEx then disconnects it first.
            try
            {
                // Aprire la porta seriale con il baudrate relativo. 
                // Impostare successivamente la velocità necessaria in funzione dello stato del protocollo.


                var cfg = SerialConfig;
                // The port is created here but not yet opened, so buffer sizes and timeouts can
                // still be set before Open.
                SerialPort = IoC.Instance.Resolve<ISerialService>().CreatePort(cfg.ComPort, (int)cfg.BaudRate, cfg.Parity, (int)cfg.DataBits, cfg.StopBits);
                // Sizes are rounded up to an even number, e.g. 255 becomes 256, and are applied
                // only when positive; zero leaves the port's size untouched.
                if (ReceiveBufferSize > 0) SerialPort.ReadBufferSize = ReceiveBufferSize % 2 == 0 ? ReceiveBufferSize : ReceiveBufferSize + 1;
                if (SendBufferSize > 0) SerialPort.WriteBufferSize = SendBufferSize % 2 == 0 ? SendBufferSize : SendBufferSize + 1;
                SerialPort.WriteTimeout = writeTimeout;
                SerialPort.ReadTimeout = readTimeout;
                // Computed before Open so that the very first Send already uses the delay for this
                // baud rate.
                CalculateInterFrameDelay(cfg);

                SerialPort.Open();

                if (AllowLogSerial)
                {
                    // A fresh log buffer is started on each connect, replacing any previous one.
                    LogCOM = new StringBuilder();
                    LogCOM.AppendLine(Environment.NewLine);
                    LogCOM.AppendLine("CONNECT!");
                    LogCOM.AppendLine(System.DateTime.Now.Year.ToString() + "/" + System.DateTime.Now.Month.ToString() + "/" + System.DateTime.Now.Day.ToString() + " " + System.DateTime.Now.Hour.ToString() + ":" + System.DateTime.Now.Minute.ToString() + ":" + System.DateTime.Now.Second.ToString());
                    LogCOM.AppendLine(this.SerialConfig.ComPort);
                    LogCOM.AppendLine(this.SerialConfig.BaudRate.ToString());
                    LogCOM.AppendLine(this.SerialConfig.DataBits.ToString());
                    LogCOM.AppendLine(this.SerialConfig.Parity.ToString());
                    LogCOM.AppendLine(this.SerialConfig.StopBits.ToString());
                    LogCOM.AppendLine(Environment.NewLine);
                    // Called only to set the reference time, so the first logged entry shows the
                    // milliseconds elapsed since connect.
                    GetTimeStamp();
                }

            }
            catch (IOException ex) { return CommErr.SetErr(Err.Ser485_ConnectIO, string.Format("{0} ({1})", SerialConfig.ToString(), ex.Message)); }
            catch (ArgumentOutOfRangeException) { return CommErr.SetErr(Err.Ser485_ConnectInvalidArgs, SerialConfig.ToString()); }
            catch (UnauthorizedAccessException) { return CommErr.SetErr(Err.Ser485_ConnectAuthorization, SerialConfig.ComPort); }
            catch (ArgumentException) { return CommErr.SetErr(Err.Ser485_ConnectNotSupported, SerialConfig.ComPort); }
            catch (InvalidOperationException) { return CommErr.SetErr(Err.Ser485_ConnectInvalidOp, SerialConfig.ComPort); }

            // Raised only after Open has succeeded; every failure path above returns earlier.
            ConnectionStatusChanged?.Invoke(this, ConnectionStatus.Connected);
            return Err.Ok;
        }

        /// <summary>
        /// Metodo che permette il cambiamento delle impostazioni di default della porta seriale.
        /// </summary>
        public bool ChangeSetting(SerialCfg serialCfg)
        {
            // The new settings are stored even when no port exists, so the next ConnectEx creates
            // the port with them; in that case the method returns false.
            SerialConfig = serialCfg;

            try
            {
                if (SerialPort != null)
                {
                    // The delay is updated before the port is reconfigured, so it follows
                    // serialCfg even if the port call fails.
                    CalculateInterFrameDelay(serialCfg);
                    return SerialPort.ChangeSetting((int)SerialConfig.BaudRate, SerialConfig.Parity, (int)SerialConfig.DataBits, SerialConfig.StopBits);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only traced, and the caller sees false.
                CommTrace.Trace(this, "ChangeSetting Exception : {0}", ex.Message);
            }

            return false;
        }
        #endregion

        #region ICommChannel Members

        /// <summary>
        /// Configurazione comunicazione descritta nella CommConfiguration.
        /// </summary>
        public CommConfiguration Config { get; set; }

        /// <summary>
        /// Velocità come BaudeRate.
        /// </summary>
        public int TransmissionSpeed => (int)SerialConfig.BaudRate;

        /// <summary>
        /// Timeout di invio (in millisecondi).
        /// </summary>
        public int SendTimeout
        {
            get
            {
                // Reads the live port value; returns 0 when no port exists or the read throws.
                try { return (SerialPort != null ? SerialPort.WriteTimeout : 0); }
                catch (Exception ex) { CommTrace.Trace(this, "SendTimeout.Get  Exception : {0}", ex.Message); }
                return 0;
            }
        }

        /// <summary>
        /// Timeout di ricezione (in millisecondi).
        /// </summary>
        public int ReceiveTimeout
        {
            get
            {
                // Same pattern as SendTimeout: 0 when there is no port or the read throws.
                try { return (SerialPort != null ? SerialPort.ReadTimeout : 0); }
                catch (Exception ex) { CommTrace.Trace(this, "ReceiveTimeout.Get Exception : {0}", ex.Message); }
                return 0;
            }
        }

        /// <summary>
        /// Configurazione seriale RS485 (usata alla connessione o tramite ChangeSetting).
        /// </summary>
        public SerialCfg SerialConfig { get; set; } = new SerialCfg();

        /// <summary>
        /// Limite del buffer di invio.
        /// </summary>
        public int SendBufferSize { get; set; }

        /// <summary>
        /// Limite del buffer di ricezione.
        /// </summary>
        public int ReceiveBufferSize { get; set; }

        /// <summary>
        /// Vero se il connessione convolta attiva o in corso.
        /// </summary>
        public bool Connected
        {
            get
            {
                // True only while a port object exists and reports itself open; any exception
                // counts as not connected.
                try { return (SerialPort != null && SerialPort.IsOpen); }
                catch (Exception ex) { CommTrace.Trace(this, "Connected.Get Exception : {0}", ex.Message); }
                return false;
            }
        }

        /// <summary>
        /// Numero di elementi disponibili per la ricezione.
        /// </summary>
        public int Available
        {
            get
            {
                // Returns 0 when not connected, so callers can poll it without checking Connected
                // first.
                try { return ((Connected) ? SerialPort.BytesToRead : 0); }
                catch (Exception ex) { CommTrace.Trace(this, "Available.Get Exception : {0}", ex.Message); }
                return 0;
            }
        }

        /// <summary>
        /// Numero di tentativi di tentativi di invio (1 => viene effettuato 1 solo tentativo di invio, nessun tentativo di ripetizione del messaggio).
        /// </summary>
        public int SendRetries => SEND_RETRIES;

        /// <summary>
        /// Timeout minimo di ricezione utilizzato.
        /// </summary>
        public int MinReceiveTimeout => MIN_TIMEOUT;

        /// <summary>
        /// Dimensione massima del buffer gestito dal dispositivo.
        /// </summary>
        public int DevMaxFrameBufferSize { get; set; }

        /// <summary>
        /// Get-only and never assigned in this class, so it reads 0.
        /// </summary>
        public int ConnectionRetryCount { get; }

        /// <summary>
        /// Apre la porta di comunicazione COM associata (con i parametri seriali salvati internamente).
        /// ATTENZIONE! Connect apre la porta con un Timeout di 500 ms e come BaudRate quello associato alla COM.
        /// </summary>
        public Err Connect()
        {
            return ConnectEx(RECV_TIMEOUT, SEND_TIMEOUT);
        }

        /// <summary>
        /// Chiude la porta seriale associata.
        /// </summary>
        public Err Disconnect()
        {
            if (SerialPort != null)
            {
                try
                {
                    if (SerialPort.IsOpen)
                    {
                        // La chiusura della porta è da gestire in un thread separato qualora ci fossero problemi di
                        // connessione (sottoforma di time-out durante la chiusura oppure di eccezioni bloccanti.
                        // Sfortunatamente non esiste al momento un meccanismo per risolvere questa cosa (ex: Abort di un thread) e
                        // quindi ci dobbiamo tenere questo possibile problema di esaurimento risorse (a questo punto, gestibile via
                        // software) che potrebbe portare al termine dell'applicazione !
                        SerialPort.Close();
                    }
                }
                catch (Exception ex) { CommTrace.Trace(this, "Disconnect Exception : {0}", ex.Message); }
                finally
                {
                    // Cleared in finally, so even a failed Close leaves the channel without a
                    // port, and the next ConnectEx builds a new one.
                    SerialPort = null;
                }
            }

            // Stopping the timer means the first Send after reconnecting does not wait for an
            // inter-frame delay.
            Microtimer.Stop();
            // Raised on every call, including when no port was open.
            ConnectionStatusChanged?.Invoke(this, ConnectionStatus.Disconnected);
            // The log is written only if logging was enabled at some earlier ConnectEx; the whole
            // session buffer is appended to the file.
            if(LogCOM!=null)
            {
                if (!Directory.Exists(Constants.PathLogSerial))
                {
                    DirectoryUtils.CreateSafe(Constants.PathLogSerial);
                }
                // One file per day, named from year, month and day without zero padding; sessions
                // from the same day accumulate in it.
                string fileName =Path.Combine( Constants.PathLogSerial, ("RS485-" + System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString() + System.DateTime.Now.Day.ToString())) + ".log";
                LogCOM.Append(Environment.NewLine);
                // The caller's stack trace is logged to show which code path closed the link.
                StackTrace t = new StackTrace();
                LogCOM.Append(GetTimeStamp() + "DISCONNECT " + t.ToString() + Environment.NewLine);
                File.AppendAllText(fileName, LogCOM.ToString());
                LogCOM = null;
            }

                       
            return Err.Ok;
        }

        /// <summary>
        /// Svuota il buffer della porta seriale associata.
        /// </summary>
        public void Reset()
        {
            try
            {
                // With no port, the resulting exception is caught and only traced, so Reset never
                // throws.
                SerialPort.BaseStream.Flush();
            }
            catch (Exception ex) { CommTrace.Trace(this, "Reset Exception : {0}", ex.Message); }
        }

        /// <summary>
        /// Chiama il metodo di invio per l'intero set di dati passati.
        /// </summary>
        public Err Send(byte[] buffer)
        {
            // A null buffer throws here rather than returning an Err.
            return Send(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Invia i dati secondo l'offset e il numero di dati richiesto.
        /// </summary>
        public Err Send(byte[] buffer, int offset, int count)
        {
            if (SerialPort == null) return Err.Ser485_NotConnected;

            try
            {
                // DLMS Blue book - 8.5 Data link layer - Summary
                // Time out in Slave side 40 ms (T1) (plus SERIAL_READ_TIMEOUT)
                if (Microtimer.IsRunning)
                {
                    // Calcolare l'ultima volta da quanto tempo è stata ricevuta una risposta.
                    long ticks = Microtimer.ElapsedMicroseconds;
                    // Waits out the rest of the delay since the last received bytes. For example,
                    // with a 4145 µs delay and 1000 µs elapsed it sleeps 3145 µs; if enough time
                    // has already passed, it sends at once.
                    if(Microtimer.IsRunning && ticks < interFrameDelayInMicroSeconds)
                    {
                        MicroSleep.Sleep(interFrameDelayInMicroSeconds - ticks);
                    }

                }

                // Invio effettivo.
                SerialPort.Write(buffer, offset, count);

                //log in file
                if (LogCOM != null)
                {                    
                    LogCOM.Append(Environment.NewLine);
                    // Only the sent slice is logged, as space-separated hex pairs, prefixed by the
                    // milliseconds since the previous log entry.
                    LogCOM.Append(GetTimeStamp() + ">>" + BitConverter.ToString(buffer, offset, count).Replace('-', ' ') + Environment.NewLine);
                }
            }
            catch (TimeoutException)
            {
                // Reports the configured write timeout in milliseconds.
                return CommErr.SetErr(Err.Ser485_SendTimeout, SerialPort.WriteTimeout);
            }
            catch(Exception ex)
            {
                return CommErr.SetErr(Err.Ser485_Send, count, ex.Message);
            }

            return Err.Ok;
        }

        /// <summary>
        /// Chiama il metodo di ricezione per l'intero set di dati passati.
        /// </summary>
        public Err Receive(byte[] buffer, int count)
        {
            // Fills count bytes from offset 0; GetConfiguration uses this to read exactly
            // TargetExtraData.Length bytes.
            return Receive(buffer, 0, count);
        }

        /// <summary>
        /// Chiama il metodo di ricezione per i dati passati secondo l'offset e il numero di dati richiesti.
        /// </summary>
        public Err Receive(byte[] buffer, int offset, int count)
        {
            if (SerialPort == null) return Err.Ser485_NotConnected;

            try
            {
                // Loops until exactly count bytes have arrived, since each Read may return fewer
                // and the frame is reassembled in place.
                while (count > 0)
                {
                    // Effettua la lettura da buffer.
                    int cnt = SerialPort.Read(buffer, offset, count);

                    //log in file
                    if (LogCOM != null)
                    {                        
                        // Logged before the empty-read check, so an empty read still leaves a
                        // timestamped line.
                        LogCOM.Append(GetTimeStamp() + "<<" + BitConverter.ToString(buffer,offset,cnt).Replace('-', ' ') + Environment.NewLine);
                    }

                    if (cnt <= 0)
                    {
                        // Stopping the timer after a failed read lets the next Send go out without
                        // waiting; count here is the number of bytes still missing.
                        Microtimer.Stop();
                        return CommErr.SetErr(Err.Ser485_ReceivedNoBytes, count);
                    }

                    // In questo caso abbiamo ricevuto qualcosa, ma non tutto quello che ci aspettavamo.

                    Microtimer.Restart();
                    // For example, 12 bytes arriving as 5 then 7 move offset 0→5→12 and count
                    // 12→7→0, which ends the loop.
                    count -= cnt; offset += cnt;
                }
            }
            catch (TimeoutException)
            {
                Microtimer.Stop();
                // The timeout is reported in seconds, e.g. 500 ms becomes 0.5.
                return CommErr.SetErr(Err.Ser485_ReceiveTimeout, SerialPort.ReadTimeout / 1000.0);
            }
            catch (Exception ex)
            {
                Microtimer.Stop();
                // count is the number of bytes still missing when the exception hit.
                return CommErr.SetErr(Err.Ser485_Receive, count, ex.Message);
            }

            return Err.Ok;
        }

        /// <summary>
        /// Restituisce un oggetto di configurazione a partire dal device collegato alla comunicazione specificata (con relativo id comunicazione).
        /// </summary>
        public Err GetConfiguration(out byte[] extraData)
        {
            // extraData is always returned empty; the device's extra data ends up in
            // Config.TargetExtraData instead.
            extraData = new byte[0];
            Err err = Err.Ok;

            // Settiamo le impostazioni di default per la ricezione.
            SetReceiveTimeout(MinReceiveTimeout);

            // Invio il comando di richiesta config comunicazione (nel caso di rs485 non c'è bisogno di specificare un campo dati).
            byte[] getConfigCommand = new byte[] { 0xFF, 0xFF, 0x00, 0x00 };
            // Each step runs only if the previous one returned Err.Ok, and the first failing Err
            // is what the method returns.
            if ((err = Send(getConfigCommand, 0, getConfigCommand.Length)) == Err.Ok)
            {

                // Ricevo la configurazione iniziale per poter popolare i valori necessari per la comunicazione.
                byte[] receivedConfig = new byte[12];
                // The reply header is a fixed 12 bytes, read with the minimum receive timeout set
                // above.
                if ((err = Receive(receivedConfig, 0, 12)) == Err.Ok)
                {
                    if (receivedConfig.Length != 12) return CommErr.SetErr(Err.Ser485_Receive, receivedConfig.Length, "");

                    // Il server sta recuperando una direzione di comunicazione per la board contattata, la registra per i prossimi messaggi.
                    CommConfiguration config = new CommConfiguration(receivedConfig);
                    // The header decides how many extra bytes follow, and this overload fills the
                    // whole TargetExtraData array.
                    if ((err = Receive(config.TargetExtraData, config.TargetExtraData.Length)) == Err.Ok)
                    {
                        // Registro la cofigurazione nel dispositivo contattato.
                        Config = config;
                        // The frame size is only stored here; it reaches the port's buffers at the
                        // next ConnectEx, rounded up to even and only if positive.
                        ReceiveBufferSize = config.TargetFrameSize;
                        SendBufferSize = config.TargetFrameSize;
                    }
                }
            }

            return err;
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Imposta il timeout di ricezione della porta seriale.
        /// </summary>
        public void SetReceiveTimeout(int timeoutMs)
        {
            
            if (SerialPort != null)
            {
                try
                {
                    // Values below 500 are raised, e.g. 200 becomes 500 while 2000 stays 2000;
                    // with no port the call does nothing.
                    SerialPort.ReadTimeout = Math.Max(MIN_TIMEOUT, timeoutMs);
                    if (LogCOM != null)
                    {
                        LogCOM.Append(GetTimeStamp() + " SetReceiveTimeout: " + SerialPort.ReadTimeout.ToString() + Environment.NewLine);
                    }
                }     catch (Exception ex) { CommTrace.Trace(this, "SetReceiveTimeout Exception : {0}", ex.Message); }
        }
    }

        string GetTimeStamp()
        {
            // Milliseconds since the previous call, from 100 ns ticks divided by 10000 and padded
            // to four digits, e.g. 42 ms gives "(0042) ".
            string r = "(" + ((DateTime.Now.Ticks - timeStamp) / (10 * 1000)).ToString("D4") + ") ";
            // Every call moves the reference point, so each log entry shows the gap since the
            // entry before it.
            timeStamp = DateTime.Now.Ticks;
            return r;
        }

        /// <summary>
        /// Zero until the first GetTimeStamp call.
        /// </summary>
        long timeStamp;
        /// <summary>
        /// Non-null only after a ConnectEx with logging allowed; Send, Receive, SetReceiveTimeout
        /// and Disconnect append to it only in that case.
        /// </summary>
        StringBuilder LogCOM;
        #endregion

        #region Private Methods

        private void CalculateInterFrameDelay(SerialCfg cfg)
        {
            // Computes the time for 3.5 characters in milliseconds, adds 0.5, converts to
            // microseconds and floors the result. A character is 10 bits, or 11 with two stop
            // bits, plus one more with parity. At 9600 baud with no parity and one stop bit:
            // 10/9600*3.5*1000 = 3.646, plus 0.5 gives 4.146 ms, floored to 4145 µs.
            var bitTimeMicroSec = Math.Floor((1d / (int)cfg.BaudRate * ((cfg.StopBits == StopBits.Two ? 11d : 10d) + (cfg.Parity == Parity.None ? 0 : 1)) * 3.5 * 1000d + 0.5) * 1000d);
            // At 115200 baud the formula gives 803 µs, so the 2000 µs floor applies instead.
            interFrameDelayInMicroSeconds = (long)Math.Max(MIN_INTERFRAME_DELAY, bitTimeMicroSec);
        }

        #endregion

        #region DisposableEntity Members

        /// <summary>
        /// Aggiunge allo standard Dispose la chiusura automatica della porta seriale associata.
        /// </summary>
        protected override void OnDispose()
        {
            // Closes the port without catching exceptions, tracing, raising
            // ConnectionStatusChanged or writing the serial log.
            if (SerialPort != null)
            {
                SerialPort.Close();
                SerialPort = null;
            }

            base.OnDispose();
        }

        #endregion
    }
}
