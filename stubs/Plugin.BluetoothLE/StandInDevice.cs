// Stand-in of Plugin.BluetoothLE for building and running without a phone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Plugin.BluetoothLE
{
    /// <summary>
    /// A BLE peripheral made by a test: its services and characteristics are added with AddService
    /// (or AddUart), connecting needs no radio and succeeds at once.
    /// </summary>
    public class StandInDevice : IDevice
    {
        /// <summary>Nordic UART service, as the app's BLEConfiguration names it.</summary>
        public static readonly Guid UartService = Guid.Parse("6E400001-B5A3-F393-E0A9-E50E24DCCA9E");
        /// <summary>The app writes here.</summary>
        public static readonly Guid UartWrite = Guid.Parse("6E400002-B5A3-F393-E0A9-E50E24DCCA9E");
        /// <summary>The device notifies its answers here.</summary>
        public static readonly Guid UartRead = Guid.Parse("6E400003-B5A3-F393-E0A9-E50E24DCCA9E");

        private readonly object sync = new object();
        private readonly List<StandInGattService> services = new List<StandInGattService>();
        private readonly BehaviorSubject<ConnectionStatus> status = new BehaviorSubject<ConnectionStatus>(ConnectionStatus.Disconnected);
        private Task deliveries = Task.CompletedTask;

        public StandInDevice(string name, Guid uuid = default(Guid))
        {
            Name = name;
            Uuid = uuid == Guid.Empty ? Guid.NewGuid() : uuid;
        }

        public object NativeDevice { get; set; }
        public string Name { get; set; }
        public Guid Uuid { get; }
        public int MtuSize { get; private set; } = 23;
        public ConnectionStatus Status => status.Value;
        public IReadOnlyList<StandInGattService> Services { get { lock (sync) return services.ToList(); } }

        public StandInGattService AddService(Guid uuid, string description)
        {
            var service = new StandInGattService(this, uuid, description);
            lock (sync) services.Add(service);
            return service;
        }

        /// <summary>
        /// Adds the UART service: each write of the app to UartWrite goes to handler, and the bytes
        /// the handler returns (if any) come back as notifications of UartRead, MtuSize - 3 at a time.
        /// Returns UartRead, whose Notify sends bytes unasked.
        /// </summary>
        public StandInGattCharacteristic AddUart(Func<byte[], byte[]> handler)
        {
            var service = AddService(UartService, "UART service");
            var read = service.AddCharacteristic(UartRead, "UART read");
            var write = service.AddCharacteristic(UartWrite, "UART write", onWrite: handler);
            write.AnswerTo = read;
            return read;
        }

        public void Connect(ConnectionConfig config = null)
        {
            lock (sync)
            {
                if (Status != ConnectionStatus.Disconnected)
                    return;
                status.OnNext(ConnectionStatus.Connecting);
                status.OnNext(ConnectionStatus.Connected);
            }
        }

        public void CancelConnection()
        {
            lock (sync)
            {
                if (Status == ConnectionStatus.Disconnected)
                    return;
                foreach (var characteristic in services.SelectMany(s => s.Characteristics))
                    characteristic.IsNotifying = false;
                MtuSize = 23;
                status.OnNext(ConnectionStatus.Disconnecting);
                status.OnNext(ConnectionStatus.Disconnected);
            }
        }

        public IObservable<ConnectionStatus> WhenStatusChanged() => status.DistinctUntilChanged();

        public IObservable<IGattService> DiscoverServices() =>
            WhenConnectedDo(() => Services.Cast<IGattService>().ToObservable());

        public IObservable<IGattService> GetKnownService(Guid serviceUuid) =>
            WhenConnectedDo(() => Services.Where(s => s.Uuid == serviceUuid).Cast<IGattService>().ToObservable());

        public IObservable<int> RequestMtu(int size) => WhenConnectedDo(() =>
        {
            MtuSize = Math.Max(23, Math.Min(size, 517));
            return Observable.Return(MtuSize);
        });

        /// <summary>
        /// Runs what the device does when the app subscribes; fails if it is not connected.
        /// </summary>
        internal IObservable<T> WhenConnectedDo<T>(Func<IObservable<T>> action) => Observable.Defer(() =>
            Status == ConnectionStatus.Connected
                ? action()
                : Observable.Throw<T>(new InvalidOperationException($"BLE device '{Name}' is not connected")));

        /// <summary>
        /// Sends data as notifications of characteristic, MtuSize - 3 bytes each, after what was
        /// queued before and on another thread, as a radio would.
        /// </summary>
        internal void Deliver(StandInGattCharacteristic characteristic, byte[] data)
        {
            int chunk = MtuSize - 3;
            lock (sync)
            {
                deliveries = deliveries.ContinueWith(_ =>
                {
                    for (int i = 0; i < data.Length; i += chunk)
                        characteristic.RaiseNotification(data.Skip(i).Take(chunk).ToArray());
                }, TaskScheduler.Default);
            }
        }
    }
}
