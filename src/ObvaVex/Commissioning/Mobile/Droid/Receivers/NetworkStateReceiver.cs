/*
 * A connectivity callback that works out whether any network offers Internet access and tells
 * registered listeners. Each availability, loss or capability callback scans all current networks,
 * stores the result and notifies every listener, even when the result has not changed. A listener
 * added later gets the stored state at once, but only after the first callback has set it.
 */
using Android.Content;
using Android.Net;
using System.Collections.Generic;

namespace ObvaVex.Commissioning.Mobile.Droid.Receivers
{
    public class NetworkStateReceiver : ConnectivityManager.NetworkCallback
    {
        protected List<INetworkStateReceiverListener> listeners;
        /// <summary>
        /// Null until the first callback, so listeners added before then hear nothing until a
        /// network event occurs.
        /// </summary>
        protected bool? connected;
        protected Context context;

        public NetworkStateReceiver(Context context)
        {
            listeners = new List<INetworkStateReceiverListener>();
            connected = null;
            this.context = context;
        }

        public override void OnAvailable(Network network)
        {
            base.OnAvailable(network);
            OnStatusChanged();
        }

        public override void OnLost(Network network)
        {
            base.OnLost(network);
            OnStatusChanged();
        }

        public override void OnCapabilitiesChanged(Network network, NetworkCapabilities networkCapabilities)
        {
            base.OnCapabilitiesChanged(network, networkCapabilities);
            OnStatusChanged();
        }

        private void OnStatusChanged()
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            // The whole network set is checked, so losing one network does not mean offline. For
            // example, if Wi-Fi is lost but cellular still has Internet, connected stays true.
            Network[] networks = connectivityManager.GetAllNetworks();

            bool isConnected = false;
            if(networks.Length > 0)
            {                
                foreach(Network network in networks)
                {
                    // Capabilities can be null for a network that has just gone, and a null counts
                    // as no Internet.
                    if (connectivityManager.GetNetworkCapabilities(network)?.HasCapability(NetCapability.Internet) == true)
                    {
                        isConnected = true;
                    }
                }
            }

            this.connected = isConnected;
            NotifyStateToAll();
        }

        private void NotifyStateToAll()
        {
            foreach (INetworkStateReceiverListener listener in listeners)
            {
                NotifyState(listener);
            }
        }

        private void NotifyState(INetworkStateReceiverListener listener)
        {
            if (!connected.HasValue || listener == null)
            {
                return;
            }

            if (connected.Value == true)
            {
                listener.NetworkAvailable();
            }
            else
            {
                listener.NetworkUnavailable();
            }
        }

        /// <summary>
        /// Notifies the new listener straight away so it does not wait for the next network event.
        /// </summary>
        public void AddListener(INetworkStateReceiverListener listener)
        {
            listeners.Add(listener);
            NotifyState(listener);
        }

        public void RemoveListener(INetworkStateReceiverListener listener)
        {
            listeners.Remove(listener);
        }
    }
}
