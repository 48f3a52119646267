/*
 * Implements a communication channel over Bluetooth LE GATT. Outgoing bytes are written to a
 * characteristic without response; incoming bytes arrive through OnNotify into a shared queue, and
 * Receive drains that queue against a deadline. Every GATT lookup, read and write becomes a
 * blocking call: the helper subscribes to an observable and waits on a CancellationTokenSource
 * that is cancelled on the first value, an error, completion or a timeout. receiveQueue and
 * waitEvent link OnNotify to Receive, and Send clears both before each write. The channel also
 * reads device information, writes a device name and password, and runs a configuration handshake.
 */
using System;

using System.Reactive.Linq;
using System.Text;
using System.Linq;

using System.Threading;

using Plugin.BluetoothLE;

using ObvaVex.Utils;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Bluetooth LE channel esp. for GATT to UART id GW-BT
    /// </summary>
    public partial class CommChannelBluetoothLE : DisposableEntity, ICommChannel
    {
        public static readonly byte[] DEFAULT_KEY = new byte[]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        public static readonly byte[] GTW_BT_KEY = new byte[]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        /// <summary>
        /// AutoResetEvent, która jest ustawiana kiedy nastąpi odczyt danych.
        /// </summary>
        private readonly AutoResetEvent waitEvent = new AutoResetEvent(false);

        /// <summary>
        /// Bufor danych odebranych.
        /// </summary>
        private readonly ByteQueue receiveQueue = new ByteQueue();

        /// <summary>
        /// Liczy upłyniony czas.
        /// </summary>
        private readonly MicroStopwatch microtimer = new MicroStopwatch();

        /// <summary>
        /// Default wait for each GATT call. The retrying lookups below try up to three times, so
        /// one lookup can block for about 9 s.
        /// </summary>
        private const int DEFAULT_TIMEOUT = 3000; //3s

        public IDevice BleDevice { get; private set; }
        private IGattService bleService = null;
        private IGattCharacteristic bleCharRead = null;
        private IGattCharacteristic bleCharWrite = null;
        private IDisposable notificationHandler = null;

        public CommConfiguration Config { get; set; }
        public BLEConfiguration BLEConfig { get; } = new BLEConfiguration();
        public BLEDeviceInformation DeviceInformation { get; private set; }

        public int TransmissionSpeed { get { return BLEConfig.Speed; } }
        public int SendTimeout { get { return BLEConfig.SendTimeout; } }
        public int ReceiveTimeout { get { return BLEConfig.ReceiveTimeout; } }
        public int SendBufferSize { get; set; }
        public int ReceiveBufferSize { get; set; }

        /// <summary>
        /// Reflects only whether BleDevice is assigned, not a queried link state.
        /// </summary>
        public bool Connected { get { return BleDevice != null; } }
        public int Available { get { return receiveQueue.Available; } }


        public int ConnectionRetryCount { get; } = 2;
        public int SendRetries { get { return BLEConfig.Retries; } }
        /// <summary>
        /// Floor for the receive deadline; SetReceiveTimeout never lets ReceiveTimeout fall below
        /// this.
        /// </summary>
        public int MinReceiveTimeout { get { return 4000; } }

        public int DevMaxFrameBufferSize { get; set; }

        public event EventHandler<ConnectionStatus> ConnectionStatusChanged;

        public byte[] Key { get; set; } = DEFAULT_KEY;

        public Func<Guid, Func<string, bool>, bool> AuthFunc { get; set; }

        /// <summary>
        /// Gets the known GattService with optional deadtime.
        /// </summary>
        /// <returns>The known GattService.</returns>
        private IGattService GetKnownService(IDevice device, string guid, int timeout = DEFAULT_TIMEOUT)
        {
            IGattService result = null;
            // The loop test pre-decrements from 2 (1 and 0 continue, -1 stops), so the lookup runs
            // at most three times; it stops early at the first non-null service.
            int tryCount = 2;

            do
            {
                CancellationTokenSource cts;

                // A negative timeout gives a source with no timer, so the wait below ends only
                // when the observable yields, fails or completes.
                if (timeout < 0)
                    cts = new CancellationTokenSource();
                else
                    cts = new CancellationTokenSource(timeout);

                // A value, an error or completion all cancel the token. Cancelling wakes the wait
                // below and, through the Subscribe overload taking the token, disposes the
                // subscription. An error just leaves result null, which triggers another attempt.
                device.GetKnownService(Guid.Parse(guid))
                    .Subscribe(resultGattService => { result = resultGattService; cts.Cancel(); },
                    ex => cts.Cancel(),
                    () => cts.Cancel(),
                    cts.Token);

                // Blocks the calling thread until a callback or the timer cancels; the timer path
                // leaves result null.
                cts.Token.WaitHandle.WaitOne();

                if (result != null)
                    break;

            } while (--tryCount >= 0);

            return result;
        }

        private IGattService GetServiceByName(IDevice device, string name, int timeout = DEFAULT_TIMEOUT)
        {
            IGattService result = null;
            int tryCount = 2;

            do
            {
                CancellationTokenSource cts;

                if (timeout < 0)
                    cts = new CancellationTokenSource();
                else
                    cts = new CancellationTokenSource(timeout);

                // Discovery can emit several services, and only one whose lower-cased Description
                // contains name ends the wait early. Otherwise the wait lasts until discovery
                // completes or times out. name is compared as given, so it must already be lower
                // case to match.
                device.DiscoverServices()
                    .Subscribe(resultGattService => { if (resultGattService.Description.ToLower().Contains(name)) { result = resultGattService; cts.Cancel(); } },
                    ex => cts.Cancel(),
                    () => cts.Cancel(),
                    cts.Token);

                cts.Token.WaitHandle.WaitOne();

                if (result != null)
                    break;

            } while (--tryCount >= 0);

            return result;
        }

        private IGattCharacteristic GetKnownCharacteristic(IGattService bleDeviceInformationService, string guid, int timeout = DEFAULT_TIMEOUT)
        {
            IGattCharacteristic result = null;
            int tryCount = 2;

            do
            {
                CancellationTokenSource cts;

                if (timeout < 0)
                    cts = new CancellationTokenSource();
                else
                    cts = new CancellationTokenSource(timeout);

                // Same blocking pattern as GetKnownService: up to three attempts, each ending on
                // the first characteristic, an error, completion or the timeout.
                bleDeviceInformationService.GetKnownCharacteristics(Guid.Parse(guid))
                    .Subscribe(resultGattCharacteristic => { result = resultGattCharacteristic; cts.Cancel(); },
                    ex => cts.Cancel(),
                    () => cts.Cancel(),
                    cts.Token);

                cts.Token.WaitHandle.WaitOne();

                if (result != null)
                    break;

            } while (--tryCount >= 0);

            return result;
        }

        private byte[] ReadCharacteristic(IGattCharacteristic characteristic, int timeout = DEFAULT_TIMEOUT)
        {
            byte[] result = null;
            CancellationTokenSource cts;

            if (timeout < 0)
                cts = new CancellationTokenSource();
            else
                cts = new CancellationTokenSource(timeout);

            // A single attempt with no retry; an error, completion without data, or the timeout
            // returns null.
            characteristic.Read()
                .Subscribe(c => { result = c.Data; cts.Cancel(); },
                ex => cts.Cancel(),
                () => cts.Cancel(),
                cts.Token);

            cts.Token.WaitHandle.WaitOne();

            return result;
        }

        private bool WriteCharacteristic(IGattCharacteristic characteristic, byte[] data, int timeout = DEFAULT_TIMEOUT)
        {
            bool result = false;
            CancellationTokenSource cts;

            if (timeout < 0)
                cts = new CancellationTokenSource();
            else
                cts = new CancellationTokenSource(timeout);

            // With a null characteristic nothing is subscribed, so the call waits out the timer
            // and returns false.
            if (characteristic != null)
            {
                // Completion counts as success just as an emitted value does; only an error or the
                // timeout yields false.
                characteristic.WriteWithoutResponse(data)
                .Subscribe(c => { result = true; cts.Cancel(); },
                ex => { result = false; cts.Cancel(); },
                () => { result = true; cts.Cancel(); },
                cts.Token);
            }
                                       
            cts.Token.WaitHandle.WaitOne();
            cts.Dispose();
           
            return result;
        }

        private string GetKnownCharacteristicData(IGattService bleDeviceInformationService, string guid)
        {
            // Returns null when the characteristic is absent, unreadable within the timeout, or
            // decoding throws, so callers treat null as not provided.
            var characteristic = GetKnownCharacteristic(bleDeviceInformationService, guid, DEFAULT_TIMEOUT);
            if (characteristic == null)
                return null;

            var data = ReadCharacteristic(characteristic, DEFAULT_TIMEOUT);
            if (data == null)
                return null;

            try
            {
                return Encoding.UTF8.GetString(data);
            }
            catch
            {
                return null;
            }
        }

        private void UpdateDeviceInformation()
        {
            // Cleared first so that a failed lookup leaves no information from a previous device.
            DeviceInformation = null;

            IGattService bleDeviceInformationService = GetKnownService(BleDevice, "{0000180a-0000-1000-8000-00805f9b34fb}", DEFAULT_TIMEOUT);
            if (bleDeviceInformationService == null)
                // nie znaleziono informacji o urządzeniu, spróbuj po nazwie
                bleDeviceInformationService = GetServiceByName(BleDevice, "device information", DEFAULT_TIMEOUT);

            if (bleDeviceInformationService == null)
                return;

            // Each field is read on its own. A missing one stays null while the others are still
            // collected, and each read can take several seconds.
            var ModelName = GetKnownCharacteristicData(bleDeviceInformationService, "{00002a29-0000-1000-8000-00805f9b34fb}");
            var FirmwareRev = GetKnownCharacteristicData(bleDeviceInformationService, "{00002a24-0000-1000-8000-00805f9b34fb}");
            var SoftwareRev = GetKnownCharacteristicData(bleDeviceInformationService, "{00002a25-0000-1000-8000-00805f9b34fb}");
            var HardwareRev = GetKnownCharacteristicData(bleDeviceInformationService, "{00002a27-0000-1000-8000-00805f9b34fb}");
            var ManufacturerName = GetKnownCharacteristicData(bleDeviceInformationService, "{00002a26-0000-1000-8000-00805f9b34fb}");

            // DeviceInformation stays null only when every field is missing.
            if (ModelName == null && FirmwareRev == null && SoftwareRev == null && HardwareRev == null && ManufacturerName == null)
                return;

            DeviceInformation = new BLEDeviceInformation(ModelName, FirmwareRev, SoftwareRev, HardwareRev, ManufacturerName);
        }

        private void OnNotify(CharacteristicGattResult result)
        {
            // Appends the notification payload to the shared queue and wakes a Receive waiting on
            // waitEvent. Receive rereads the whole queue after each wake, so several notifications
            // arriving between waits are not lost.
            receiveQueue.Write(result.Data, 0, result.Data.Length);
            waitEvent.Set();
        }

        public bool SetDeviceName(string value)
        {
            // A blank or null name becomes 16 zero bytes rather than spaces. Any other value is
            // UTF-8 encoded as is, including surrounding whitespace.
            byte[] data;

            //dopelnienie do 16 bajtow spacja i dopełnienie dwójkowe
            if (string.IsNullOrWhiteSpace(value))
                data = new byte[16];
            else
                data = Encoding.UTF8.GetBytes((value ?? string.Empty));
            // The limit counts encoded bytes, not characters, so 16 characters that include
            // multi-byte ones are rejected.
            if (data.Length > 16)
                return false;

            if (data.Length < 16)
            {
                byte[] newBytes = new byte[16 - data.Length];
                newBytes.Fill((byte)' ');
                data = data.Concat(newBytes).ToArray();
            }

            // The checksum is the negated byte sum, so all 17 bytes sum to 0 mod 256. For example,
            // "AB" padded with 14 spaces sums to 579 (0x43 after truncation), giving a checksum of
            // 0xBD, and 0x43 + 0xBD = 0x100.
            byte checksum = (byte)-(data.Sum(b => ((int)b)));
            data = data.Concat(new byte[] { checksum }).ToArray();

            // Both the service and the characteristic must be found; if either is missing, the
            // method returns false without writing.
            IGattService bleDeviceService = GetKnownService(BleDevice, "{EFAD0001-1BDF-4559-872E-B7947C44EBD8}", DEFAULT_TIMEOUT);
            if (bleDeviceService == null)
                return false;

            IGattCharacteristic bleWriteDeviceNameChar = GetKnownCharacteristic(bleDeviceService, "{EFAD0004-1BDF-4559-872E-B7947C44EBD8}", DEFAULT_TIMEOUT);
            if (bleWriteDeviceNameChar == null)
                return false;

            return WriteCharacteristic(bleWriteDeviceNameChar, data, DEFAULT_TIMEOUT);
        }

        public bool? SetChannelPassword(Func<Func<string, bool>, bool?> ChangePasswordFunc)
        {
            // Returns null only when ChangePasswordFunc is null and false when the service or
            // either characteristic is missing; otherwise it returns whatever the callback
            // returns.
            IGattService bleDeviceService = GetKnownService(BleDevice, "{EFAD0001-1BDF-4559-872E-B7947C44EBD8}", DEFAULT_TIMEOUT);
            if (bleDeviceService != null)
            {
                IGattCharacteristic writePasswordChar = GetKnownCharacteristic(bleDeviceService, "{EFAD0008-1BDF-4559-872E-B7947C44EBD8}", DEFAULT_TIMEOUT);
                IGattCharacteristic readPasswordOkChar = GetKnownCharacteristic(bleDeviceService, "{EFAD000A-1BDF-4559-872E-B7947C44EBD8}", DEFAULT_TIMEOUT);

                if (writePasswordChar != null && readPasswordOkChar != null)
                {
                    // The callback receives this function and may call it any number of times;
                    // each call writes one password and waits for confirmation.
                    Func<string, bool> changePassword = new Func<string, bool>(password =>
                    {
                        var passwordBytes = Encoding.UTF8.GetBytes(password);
                        // The password must encode to exactly 8 UTF-8 bytes; anything else is
                        // refused before the device is touched.
                        if (passwordBytes.Length != 8)
                            return false;

                        bool result = false;
                        if (WriteCharacteristic(writePasswordChar, passwordBytes, DEFAULT_TIMEOUT))
                        {
                            // Polls the confirmation characteristic up to three times, 500 ms
                            // apart, and treats a first byte of 1 as acceptance. A failed write
                            // skips polling and returns false.
                            for (int i = 0; i < 3; i++)
                            {
                                TaskUtils.Delay(500);
                                byte[] retPassOk = ReadCharacteristic(readPasswordOkChar, DEFAULT_TIMEOUT);
                                if (retPassOk != null && retPassOk[0] == 1)
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }

                        return result;
                    });

                    return ChangePasswordFunc?.Invoke(changePassword);
                }
            }

            return false;
        }

        #region Connection

        public Err Connect(IDevice device)
        {
            // The device is stored before the parameterless Connect runs, so that call works
            // against this device.
            this.BleDevice = device;
            return Connect();
        }

        public Err Disconnect()
        {
            // Dropping the notification subscription first stops OnNotify from filling the queue
            // during teardown.
            notificationHandler?.Dispose();
            notificationHandler = null;

            bleCharWrite = null;
            bleService = null;

            if (BleDevice != null)
                BleDevice.CancelConnection();

            BleDevice = null;
            // Returns Ok and raises Disconnected on every call, even when nothing was connected.
            BLEConfig.Device = null;

            if (ConnectionStatusChanged != null)
                ConnectionStatusChanged(this, ConnectionStatus.Disconnected);

            return Err.Ok;
        }

        public void Reset()
        {
            // Empties only the receive queue; the connection and waitEvent are left as they are.
            receiveQueue.Reset();
        }

        #endregion

        #region Communication

        public Err Send(byte[] buffer)
        {
            // buffer must not be null, because its Length is read before any check.
            return Send(buffer, 0, buffer.Length);
        }

        public Err Send(byte[] buffer, int offset, int count)
        {
            bool success = false;

            if (!Connected)
                return Err.Bluetooth_NotConnected;

            try
            {
                if (buffer.Length != count)
                    buffer = buffer.Slice(offset, count);

                // Clearing the queue and the event before writing discards stale notifications, so
                // the next Receive sees only what arrives after this frame.
                receiveQueue.Reset();
                waitEvent.Reset();
                // An exception from slicing or writing ends up as Bluetooth_Send, the same as a
                // timed-out write.
                success = WriteCharacteristic(bleCharWrite, buffer, DEFAULT_TIMEOUT);
            }
            catch
            {
                success = false;
            }

            if (success)
                return Err.Ok;

            return Err.Bluetooth_Send;
        }

        public Err Receive(byte[] buffer, int count)
        {
            return Receive(buffer, 0, count);
        }

        public Err Receive(byte[] buffer, int offset, int length)
        {
            if (!Connected)
                return Err.Bluetooth_NotConnected;

            // recLen counts bytes copied so far. Each read asks only for length - recLen and
            // writes at offset + recLen.
            int recLen = 0;

            microtimer.Reset();
            microtimer.Start();

            // Data queued before the call is consumed first, without waiting.
            if (receiveQueue.Available > 0)
                recLen += receiveQueue.Read(buffer, offset + recLen, length - recLen);

            // Ends when length bytes are in or ReceiveTimeout has elapsed overall. The queue is
            // rechecked after each notification or timed-out wait. For example, with length 12 and
            // 8 bytes queued, the first read takes 8 and the loop then waits for 4 more.
            while (recLen < length && microtimer.ElapsedMilliseconds < ReceiveTimeout)
            {
                waitEvent.WaitOne(ReceiveTimeout);

                recLen += receiveQueue.Read(buffer, offset + recLen, length - recLen);
            }

            // A partial read returns Bluetooth_Receive, but the bytes already copied stay in
            // buffer and are gone from the queue.
            if (recLen == length)
                return Err.Ok;

            return Err.Bluetooth_Receive;

        }

        #endregion

        #region Configuration

        public Err GetConfiguration(out byte[] extraData)
        {
            extraData = new byte[0];
            Err err = Err.Ok;

            // Raises the receive deadline to at least MinReceiveTimeout for the handshake, and the
            // setting stays after it.
            SetReceiveTimeout(MinReceiveTimeout);

            // Fixed 4-byte request. The reply is a 12-byte header, then extra data whose length
            // CommConfiguration derives from that header.
            byte[] request = new byte[] { 0xFF, 0xFF, 0x00, 0x00 };
            err = Send(request, 0, request.Length);
            if (err == Err.Ok)
            {
                //różne ustawienie dla GW-BT (timeout)
                byte[] responseInfo = new byte[12];
                err = Receive(responseInfo, 0, 12);
                if (err == Err.Ok)
                {
                    if (responseInfo.Length != 12)
                        return Err.Bluetooth_Receive;

                    CommConfiguration config = new CommConfiguration(responseInfo);

                    byte[] targetExtraData = config.TargetExtraData;

                    // Fills the array returned by TargetExtraData. Config and the buffer sizes
                    // change only if this second read also succeeds, so a failure keeps the
                    // previous Config.
                    err = Receive(targetExtraData, targetExtraData.Length);
                    if (err == Err.Ok)
                    {
                        this.Config = config;

                        ReceiveBufferSize = config.TargetFrameSize;
                        SendBufferSize = config.TargetFrameSize;
                    }
                }
            }

            return err;
        }

        public void SetReceiveTimeout(int timeoutMs)
        {
            // Clamped from below: 1000 becomes 4000, and 6000 stays 6000.
            BLEConfig.ReceiveTimeout = Math.Max(MinReceiveTimeout, timeoutMs);
        }

        #endregion

        protected override void OnDispose()
        {
            // Tears down the connection, which raises Disconnected to subscribers before base
            // disposal.
            Disconnect();

            base.OnDispose();
        }
    }


}
