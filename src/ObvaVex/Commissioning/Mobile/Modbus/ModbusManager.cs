using ObvaVex.Modbus.Device;
using ObvaVex.Modbus.IO;
using ObvaVex.Modbus.Message;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace ObvaVex.Commissioning.Mobile.Modbus
{
    /// <summary>
    /// Reads and writes the parameters of a Modbus slave for their <see cref="ModbusWatch"/>es: while monitoring, a polling
    /// thread reads the due watches, joined in blocks no bigger than the limits of the slave, and reports their values.
    /// The static methods send the device messages: report slave id (FC 17), date-time (FC 105) and file records (FC 20).
    /// </summary>
    public class ModbusManager
    {
        #region Nested types

        /// <summary>
        /// The failure that ended the connection, and the slave's exception reply if there was one
        /// </summary>
        public class ModbusExceptionEventArgs : EventArgs
        {
            public Exception Exception { get; }

            public IModbusMessage Response { get; }

            public ModbusExceptionEventArgs(Exception exception)
            {
                Exception = exception;
                Response = (exception as SlaveException)?.Response;
            }
        }

        #endregion

        #region Constants

        private const byte REPORT_SLAVE_ID = 17;
        private const byte READ_FILE_RECORD = 20;
        private const byte FILE_REFERENCE_TYPE = 6;
        private const ushort FILE_RECORD_MAX_REGISTERS = 120;   // a response of at most 253 bytes
        private const int FRAME_OVERHEAD = 9;                   // slave, function code, byte count, CRC or MBAP header
        private const int POLLING_DELAY = 200;
        private const int WRITE_DELAY = 200;
        private const int MAX_ERRORS = 3;

        #endregion

        #region Fields

        private readonly ModbusMaster master;
        private readonly byte slaveAddress;
        private readonly ushort readCoils;
        private readonly ushort readRegisters;
        private readonly ushort writeSingleCoil;
        private readonly ushort writeSingleRegister;
        private readonly ushort writeMultipleCoils;
        private readonly ushort writeMultipleRegisters;
        private readonly bool useWriteDelay;

        private readonly Dictionary<ModbusWatch, DateTime> watches = new Dictionary<ModbusWatch, DateTime>(); // next read time
        private CancellationTokenSource cts;
        private Thread pollingThread;

        #endregion

        #region Events

        /// <summary>
        /// Occurs once, when every monitored watch has been read after <see cref="StartMonitoring"/>.
        /// </summary>
        public event EventHandler FirstMonitoringCompleted;

        /// <summary>
        /// Occurs when the polling fails <see cref="MAX_ERRORS"/> times in a row; the polling stops.
        /// </summary>
        public event EventHandler<ModbusExceptionEventArgs> ConnectionLost;

        #endregion

        #region Constructors

        /// <param name="maxMessageSize">The largest frame the channel carries, in bytes; 0 for no limit</param>
        /// <param name="useWriteDelay">If each write is followed by a pause, for slow devices</param>
        public ModbusManager(ModbusMaster master, byte slaveAddress, ushort readCoils, ushort readRegisters,
            ushort writeSingleCoil, ushort writeSingleRegister, ushort writeMultipleCoils, ushort writeMultipleRegisters,
            ushort maxMessageSize, bool useWriteDelay)
        {
            this.master = master;
            this.slaveAddress = slaveAddress;
            int frameRegisters = maxMessageSize > FRAME_OVERHEAD ? (maxMessageSize - FRAME_OVERHEAD) / 2 : ushort.MaxValue;
            this.readCoils = (ushort)Math.Max(1, Math.Min(readCoils, 16 * frameRegisters));
            this.readRegisters = (ushort)Math.Max(1, Math.Min(readRegisters, frameRegisters));
            this.writeSingleCoil = writeSingleCoil;
            this.writeSingleRegister = writeSingleRegister;
            this.writeMultipleCoils = (ushort)Math.Min(writeMultipleCoils, 16 * frameRegisters);
            this.writeMultipleRegisters = (ushort)Math.Min(writeMultipleRegisters, frameRegisters);
            this.useWriteDelay = useWriteDelay;
        }

        #endregion

        #region Monitoring

        public bool IsMonitoring => pollingThread != null;

        internal void AddWatch(ModbusWatch watch)
        {
            lock (watches)
            {
                watches[watch] = DateTime.MinValue;
            }
        }

        internal void RemoveWatch(ModbusWatch watch)
        {
            lock (watches)
            {
                watches.Remove(watch);
            }
        }

        public void StartMonitoring()
        {
            if (pollingThread != null)
                return;

            cts = new CancellationTokenSource();
            CancellationToken token = cts.Token;
            pollingThread = new Thread(() => Poll(token)) { IsBackground = true, Name = nameof(ModbusManager) };
            pollingThread.Start();
        }

        /// <summary>
        /// Stops the polling; returns when the current read has ended (unless called by the polling itself).
        /// </summary>
        public void StopMonitoring()
        {
            Thread thread = pollingThread;
            if (thread == null)
                return;

            pollingThread = null;
            cts.Cancel();
            if (thread != Thread.CurrentThread)
                thread.Join();
        }

        private void Poll(CancellationToken token)
        {
            bool first = true;
            int errors = 0;
            while (!token.IsCancellationRequested)
            {
                try
                {
                    ReadDueWatches(token);
                    errors = 0;
                    if (first && !token.IsCancellationRequested)
                    {
                        first = false;
                        FirstMonitoringCompleted?.Invoke(this, EventArgs.Empty);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is TimeoutException || ex is SlaveException || ex is FormatException)
                {
                    if (++errors >= MAX_ERRORS)
                    {
                        pollingThread = null;
                        ConnectionLost?.Invoke(this, new ModbusExceptionEventArgs(ex));
                        return;
                    }
                }
                token.WaitHandle.WaitOne(POLLING_DELAY);
            }
        }

        /// <summary>
        /// Reads the watches whose time has come, per table in blocks of neighbouring addresses
        /// </summary>
        private void ReadDueWatches(CancellationToken token)
        {
            DateTime now = DateTime.Now;
            List<ModbusWatch> due;
            lock (watches)
            {
                due = watches.Where(item => item.Value <= now).Select(item => item.Key).ToList();
            }

            foreach (var table in due.GroupBy(watch => watch.Kind))
            {
                ushort limit = table.Key < 2 ? readCoils : readRegisters;
                var block = new List<ModbusWatch>();
                foreach (ModbusWatch watch in table.OrderBy(watch => watch.Offset))
                {
                    if (block.Count > 0 && watch.Offset + watch.Count - block[0].Offset > limit)
                    {
                        ReadBlock(block);
                        block.Clear();
                    }
                    if (token.IsCancellationRequested)
                        return;
                    block.Add(watch);
                }
                ReadBlock(block);
            }
        }

        private void ReadBlock(List<ModbusWatch> block)
        {
            if (block.Count == 0)
                return;

            ushort start = block[0].Offset;
            ushort[] data = Read(block[0].Kind, start, (ushort)(block.Max(watch => watch.Offset + watch.Count) - start));
            DateTime now = DateTime.Now;
            foreach (ModbusWatch watch in block)
            {
                lock (watches)
                {
                    if (watches.ContainsKey(watch))
                        watches[watch] = now.AddSeconds((int)watch.Priority);
                }
                watch.Update(data.Skip(watch.Offset - start).Take(watch.Count).ToArray());
            }
        }

        #endregion

        #region Read and write

        /// <summary>
        /// Reads the coil (0 or 1) or the registers of a watch; null on failure
        /// </summary>
        internal ushort[] Read(ModbusWatch watch)
        {
            try
            {
                return Read(watch.Kind, watch.Offset, watch.Count);
            }
            catch (Exception ex) when (ex is IOException || ex is TimeoutException || ex is SlaveException || ex is FormatException)
            {
                return null;
            }
        }

        private ushort[] Read(int kind, ushort start, ushort count)
        {
            switch (kind)
            {
                case 0:
                    return master.ReadCoils(slaveAddress, start, count).Select(bit => (ushort)(bit ? 1 : 0)).ToArray();
                case 1:
                    return master.ReadInputs(slaveAddress, start, count).Select(bit => (ushort)(bit ? 1 : 0)).ToArray();
                case 2:
                    return master.ReadHoldingRegisters(slaveAddress, start, count);
                case 3:
                    return master.ReadInputRegisters(slaveAddress, start, count);
                default:
                    throw new FormatException($"Unknown Modbus table {kind}");
            }
        }

        /// <summary>
        /// Writes the coil (0 or 1) or the registers of a watch, with the single function when one is enough and
        /// allowed, else the multiple one in blocks; false if the table is read-only or the write fails
        /// </summary>
        internal bool Write(ModbusWatch watch, ushort[] data)
        {
            try
            {
                if (watch.Kind == 0)
                {
                    if (data.Length == 1 && (writeSingleCoil > 0 || writeMultipleCoils == 0))
                        master.WriteSingleCoil(slaveAddress, watch.Offset, data[0] != 0);
                    else
                        master.WriteMultipleCoils(slaveAddress, watch.Offset, data.Select(item => item != 0).ToArray());
                }
                else if (watch.Kind == 2)
                {
                    int block = writeMultipleRegisters;
                    if ((data.Length == 1 && writeSingleRegister > 0) || block == 0)
                    {
                        for (int i = 0; i < data.Length; i++)
                            master.WriteSingleRegister(slaveAddress, (ushort)(watch.Offset + i), data[i]);
                    }
                    else
                    {
                        for (int i = 0; i < data.Length; i += block)
                            master.WriteMultipleRegisters(slaveAddress, (ushort)(watch.Offset + i), data.Skip(i).Take(block).ToArray());
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is TimeoutException || ex is SlaveException || ex is FormatException)
            {
                return false;
            }

            if (useWriteDelay)
                Thread.Sleep(WRITE_DELAY);
            return true;
        }

        #endregion

        #region Device messages

        /// <summary>
        /// FC 17; null if the device does not answer it
        /// </summary>
        public static ModbusReportSlaveResponse ReportSlaveID(ModbusMaster master, byte slaveAddress)
        {
            try
            {
                return master.ExecuteCustomMessage<ModbusReportSlaveResponse>(new ModbusMessage(slaveAddress, REPORT_SLAVE_ID));
            }
            catch (Exception ex) when (ex is IOException || ex is TimeoutException || ex is SlaveException || ex is FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// FC 105, the device's date and time as text; null if the device does not answer it
        /// </summary>
        public static ModbusDateTimeResponse DeviceDateTime(ModbusMaster master, byte slaveAddress)
        {
            try
            {
                return master.ExecuteCustomMessage<ModbusDateTimeResponse>(new ModbusDateTimeRequest(slaveAddress));
            }
            catch (Exception ex) when (ex is IOException || ex is TimeoutException || ex is SlaveException || ex is FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// FC 20 with one sub-request: <paramref name="length"/> registers of a file from a record; null on failure
        /// </summary>
        public static ModbusReadFileResponse ReadFileRecord(ModbusMaster master, byte slaveAddress, ushort fileNumber, ushort recordNumber, ushort length)
        {
            try
            {
                return master.ExecuteCustomMessage<ModbusReadFileResponse>(new ModbusMessage(slaveAddress, READ_FILE_RECORD, 7, FILE_REFERENCE_TYPE,
                    (byte)(fileNumber >> 8), (byte)fileNumber, (byte)(recordNumber >> 8), (byte)recordNumber, (byte)(length >> 8), (byte)length));
            }
            catch (Exception ex) when (ex is IOException || ex is TimeoutException || ex is SlaveException || ex is FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads <paramref name="size"/> bytes of a file from <paramref name="byteOffset"/> with FC 20, reporting the bytes read
        /// so far and the total; throws if a record cannot be read
        /// </summary>
        public static byte[] ReadFile(ModbusMaster master, byte slaveAddress, int fileNumber, int byteOffset, int size, Action<double, double> progress)
        {
            var result = new List<byte>(size + 1);
            int skip = byteOffset % 2;
            int record = byteOffset / 2;
            while (result.Count < size + skip)
            {
                ushort length = (ushort)Math.Min(FILE_RECORD_MAX_REGISTERS, (size + skip - result.Count + 1) / 2);
                ModbusReadFileResponse response = ReadFileRecord(master, slaveAddress, (ushort)fileNumber, (ushort)record, length);
                if (response == null || response.FirstSubResponseData.Length != 2 * length)
                    throw new IOException($"Unable to read record {record} of file {fileNumber}");

                result.AddRange(response.FirstSubResponseData);
                record += length;
                progress?.Invoke(Math.Min(size, result.Count - skip), size);
            }
            return result.Skip(skip).Take(size).ToArray();
        }

        #endregion
    }
}
