// Stand-in of Plugin.BluetoothLE for building and running without a phone.
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Plugin.BluetoothLE
{
    /// <summary>
    /// A characteristic of a StandInDevice. Read returns Value; a write of the app sets Value and
    /// goes to OnWrite, whose answer is notified on AnswerTo; Notify sends bytes unasked.
    /// Notifications reach the app only while it has them enabled, as on a phone.
    /// </summary>
    public class StandInGattCharacteristic : IGattCharacteristic
    {
        private readonly StandInGattService service;
        private readonly Subject<CharacteristicGattResult> notifications = new Subject<CharacteristicGattResult>();
        private volatile byte[] value;

        internal StandInGattCharacteristic(StandInGattService service, Guid uuid, string description, byte[] value, Func<byte[], byte[]> onWrite)
        {
            this.service = service;
            Uuid = uuid;
            Description = description ?? string.Empty;
            this.value = value ?? new byte[0];
            OnWrite = onWrite;
            AnswerTo = this;
        }

        public IGattService Service => service;
        public Guid Uuid { get; }
        public string Description { get; }
        public bool IsNotifying { get; internal set; }

        /// <summary>What Read returns; the device (the test) may change it at any time.</summary>
        public byte[] Value { get => value; set => this.value = value ?? new byte[0]; }

        /// <summary>Gets each write of the app; a non-null result is notified on AnswerTo.</summary>
        public Func<byte[], byte[]> OnWrite { get; set; }
        public StandInGattCharacteristic AnswerTo { get; set; }

        /// <summary>
        /// Sends bytes to the app as notifications of this characteristic (device side).
        /// </summary>
        public void Notify(byte[] data) => service.Owner.Deliver(this, data);

        public IObservable<CharacteristicGattResult> Read() =>
            service.Owner.WhenConnectedDo(() => Observable.Return(new CharacteristicGattResult(this, (byte[])Value.Clone())));

        public IObservable<CharacteristicGattResult> WriteWithoutResponse(byte[] data) =>
            service.Owner.WhenConnectedDo(() =>
            {
                byte[] copy = (byte[])data.Clone();
                Value = copy;
                byte[] answer = OnWrite?.Invoke(copy);
                if (answer != null && answer.Length > 0)
                    (AnswerTo ?? this).Notify(answer);
                return Observable.Return(new CharacteristicGattResult(this, copy));
            });

        public IObservable<CharacteristicGattResult> EnableNotifications(bool useIndicationIfAvailable = false) =>
            service.Owner.WhenConnectedDo(() =>
            {
                IsNotifying = true;
                return Observable.Return(new CharacteristicGattResult(this, new byte[] { 1, 0 }));
            });

        public IObservable<CharacteristicGattResult> DisableNotifications() => Observable.Defer(() =>
        {
            IsNotifying = false;
            return Observable.Return(new CharacteristicGattResult(this, new byte[] { 0, 0 }));
        });

        public IObservable<CharacteristicGattResult> WhenNotificationReceived() => notifications.AsObservable();

        internal void RaiseNotification(byte[] data)
        {
            if (IsNotifying && service.Owner.Status == ConnectionStatus.Connected)
                notifications.OnNext(new CharacteristicGattResult(this, data));
        }
    }
}
