/*
 * Reactive connection helpers for Plugin.BluetoothLE devices. ConnectIf starts a connection only
 * from the Disconnected state. ConnectWait wraps a connection attempt in an observable that
 * responds with the device once it reports connected, and cancels a still-pending attempt when the
 * subscription is disposed.
 */
using System;
using System.Reactive.Linq;
using Acr.Reactive;


namespace Plugin.BluetoothLE
{
    public static class Extensions
    {
        public static void ConnectIf(this IDevice device, ConnectionConfig config = null)
        {
            if (device.Status == ConnectionStatus.Disconnected)
            {
                device.Connect(config);
            }
        }


        public static IObservable<IDevice> ConnectWait(this IDevice device, ConnectionConfig config = null) => Observable.Create<IDevice>(ob =>
        {
            // Subscribes to WhenConnected before starting the connection, so a fast connect is not
            // missed.
            var sub1 = device
                .WhenConnected()
                .Subscribe(x => ob.Respond(device));
           
            var sub2 = device.ConnectDevice(config);
            return () =>
            {
                sub1.Dispose();
                sub2.Dispose();

                if (device.Status != ConnectionStatus.Connected)
                    device.CancelConnection();
            };
        });
    }
}
