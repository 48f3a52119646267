// Stand-in of Plugin.BluetoothLE for building and running without a phone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Plugin.BluetoothLE
{
    /// <summary>
    /// The adapter of a phone with no radio: it knows only the devices given to it with AddDevice
    /// (a StandInDevice, or any IDevice of a test).
    /// </summary>
    public class StandInAdapter : IAdapter
    {
        private readonly object sync = new object();
        private readonly List<IDevice> devices = new List<IDevice>();
        private readonly Subject<IDevice> added = new Subject<IDevice>();

        public IReadOnlyList<IDevice> Devices
        {
            get { lock (sync) return devices.ToList(); }
        }

        /// <summary>
        /// Brings a device in range: scans find it from now on.
        /// </summary>
        public void AddDevice(IDevice device)
        {
            if (device == null) throw new ArgumentNullException(nameof(device));

            lock (sync)
            {
                if (devices.Contains(device))
                    return;
                devices.Add(device);
                added.OnNext(device);
            }
        }

        /// <summary>
        /// Takes a device out of range, disconnecting it.
        /// </summary>
        public void RemoveDevice(IDevice device)
        {
            lock (sync)
            {
                if (!devices.Remove(device))
                    return;
            }

            if (device.Status != ConnectionStatus.Disconnected)
                device.CancelConnection();
        }

        public IObservable<IEnumerable<IDevice>> GetConnectedDevices() =>
            Observable.Defer(() => Observable.Return<IEnumerable<IDevice>>(
                Devices.Where(d => d.Status == ConnectionStatus.Connected).ToList()));

        public IObservable<IScanResult> Scan() => Observable.Create<IScanResult>(ob =>
        {
            lock (sync)
            {
                foreach (var device in devices)
                    ob.OnNext(new ScanResult(device));
                return added.Subscribe(d => ob.OnNext(new ScanResult(d)));
            }
        });

        private class ScanResult : IScanResult
        {
            public ScanResult(IDevice device) { Device = device; }
            public IDevice Device { get; }
            public int Rssi => -50;
        }
    }
}
