/*
 * Reports whether Wi-Fi is enabled or connected through Android system managers taken from the
 * current activity, and opens the system Wi-Fi settings. It subscribes to Xamarin.Essentials
 * connectivity changes in the constructor and unsubscribes in OnDispose. On each change it raises
 * a property change for IsWifiEnabled so bound views read the value again.
 */
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Components.Entities;
using Plugin.CurrentActivity;
using System;
using System.Linq;
using Xamarin.Essentials;
using ConnectivityChangedEventArgs = Xamarin.Essentials.ConnectivityChangedEventArgs;

namespace ObvaVex.Commissioning.Mobile.Droid.Services
{
    public class DroidWifiService : NotificableEntity, IWifiService
    {
        #region Private Fields

        private WifiManager wifiManager;
        private ConnectivityManager connectivityManager;

        #endregion

        #region Private Properties

        /// <summary>
        /// Fetched from the activity current at first access and cached after that.
        /// </summary>
        private WifiManager WifiManager => wifiManager ?? (wifiManager = (WifiManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.WifiService));

        private ConnectivityManager ConnectivityManager => connectivityManager ?? (connectivityManager = (ConnectivityManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.ConnectivityService));

        #endregion

        #region IWifiService Implementation       

        public bool IsWifiEnabled => WifiManager.IsWifiEnabled;

        public DroidWifiService()
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        /// <summary>
        /// True if any network has a Wi-Fi or Wi-Fi Aware transport; Internet capability is not
        /// checked, so Wi-Fi without Internet still counts.
        /// </summary>
        public bool IsWifiConnected()
        {
            return ConnectivityManager.GetAllNetworks().Any(n =>
            {
                var caps = ConnectivityManager.GetNetworkCapabilities(n);
                return caps != null && (caps.HasTransport(TransportType.Wifi) ||
                                        caps.HasTransport(TransportType.WifiAware));
            });
        }

        public void NavigateToSettings()
        {
            CrossCurrentActivity.Current.Activity.StartActivity(new Intent(Android.Provider.Settings.ActionWifiSettings));
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }
        #endregion

        #region Event Handler

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Only IsWifiEnabled is announced; IsWifiConnected is a method and has to be called
            // again.
            OnPropertyChanged(nameof(IsWifiEnabled));
        }

        #endregion

        #region Private Classes

        /// <summary>
        /// Raises OnReceiveCompleted for every broadcast it gets, without reading the intent.
        /// </summary>
        private class WifiMonitor : BroadcastReceiver
        {
            public event EventHandler OnReceiveCompleted;

            public override void OnReceive(Context context, Intent intent)
            {
                OnReceiveCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A network callback whose availability handling is supplied through CustomOnAvailable and
        /// run after the base call.
        /// </summary>
        private class CustomNetworkCallback : ConnectivityManager.NetworkCallback
        {
            public Action<Network> CustomOnAvailable { get; set; }

            public override void OnAvailable(Network network)
            {
                base.OnAvailable(network);
                CustomOnAvailable?.Invoke(network);
            }
        }

        #endregion
    }
}
