// Stand-in of Plugin.BluetoothLE for building and running without a phone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Plugin.BluetoothLE
{
    /// <summary>
    /// A service of a StandInDevice.
    /// </summary>
    public class StandInGattService : IGattService
    {
        private readonly object sync = new object();
        private readonly List<StandInGattCharacteristic> characteristics = new List<StandInGattCharacteristic>();

        internal StandInGattService(StandInDevice device, Guid uuid, string description)
        {
            Owner = device;
            Uuid = uuid;
            Description = description ?? string.Empty;
        }

        internal StandInDevice Owner { get; }
        public IDevice Device => Owner;
        public Guid Uuid { get; }
        public string Description { get; }
        public IReadOnlyList<StandInGattCharacteristic> Characteristics { get { lock (sync) return characteristics.ToList(); } }

        /// <summary>
        /// Adds a characteristic holding value; onWrite (if given) gets each write of the app, and
        /// what it returns (if not null) is notified on AnswerTo (this characteristic by default).
        /// </summary>
        public StandInGattCharacteristic AddCharacteristic(Guid uuid, string description = null, byte[] value = null, Func<byte[], byte[]> onWrite = null)
        {
            var characteristic = new StandInGattCharacteristic(this, uuid, description, value, onWrite);
            lock (sync) characteristics.Add(characteristic);
            return characteristic;
        }

        public IObservable<IGattCharacteristic> GetKnownCharacteristics(params Guid[] characteristicIds) =>
            Owner.WhenConnectedDo(() => Characteristics
                .Where(c => characteristicIds == null || characteristicIds.Length == 0 || characteristicIds.Contains(c.Uuid))
                .Cast<IGattCharacteristic>()
                .ToObservable());
    }
}
