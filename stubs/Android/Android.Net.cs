// Part of the Android host stand-in: Android.Net and Android.Net.Wifi types that the Android part uses, over this machine's network interfaces.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Android.OS;

namespace Android.Net
{
    public class Uri : Java.Lang.Object, IParcelable
    {
        private readonly string text;
        private readonly System.Uri uri;

        private Uri(string text)
        {
            this.text = text;
            System.Uri.TryCreate(text, UriKind.Absolute, out uri);
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => uri?.Scheme;

        public string Authority => string.IsNullOrEmpty(uri?.Authority) ? null : uri.Authority;

        public string Path => uri == null ? null : System.Uri.UnescapeDataString(uri.AbsolutePath);

        public string LastPathSegment => Path?.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault();

        public override string ToString() => text;
    }

    public enum NetCapability
    {
        Internet = 12
    }

    public enum TransportType
    {
        Wifi = 1,
        WifiAware = 5
    }

    /// <summary>
    /// A network: one of this machine's interfaces
    /// </summary>
    public class Network : Java.Lang.Object
    {
        internal Network(NetworkInterface nic)
        {
            Interface = nic;
        }

        internal NetworkInterface Interface { get; }

        public override string ToString() => Interface.Name;
    }

    public class NetworkCapabilities : Java.Lang.Object
    {
        private readonly NetworkInterface nic;

        internal NetworkCapabilities(NetworkInterface nic)
        {
            this.nic = nic;
        }

        /// <summary>
        /// Internet: the interface is up and has a gateway
        /// </summary>
        public bool HasCapability(NetCapability capability) => capability == NetCapability.Internet && nic.OperationalStatus == OperationalStatus.Up && nic.GetIPProperties().GatewayAddresses.Count > 0;

        public bool HasTransport(TransportType transportType) => transportType == TransportType.Wifi && nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211;
    }

    public class NetworkRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public NetworkRequest Build() => new NetworkRequest();
        }
    }

    /// <summary>
    /// The networks are this machine's interfaces that are up, loopback left out
    /// </summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public Network[] GetAllNetworks() => NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .Select(n => new Network(n))
            .ToArray();

        public NetworkCapabilities GetNetworkCapabilities(Network network) => new NetworkCapabilities(network.Interface);

        /// <summary>
        /// Reports the networks up now, then each change of this machine's network availability
        /// </summary>
        public void RegisterNetworkCallback(NetworkRequest request, NetworkCallback networkCallback)
        {
            foreach (Network network in GetAllNetworks())
                networkCallback.OnAvailable(network);

            NetworkChange.NetworkAvailabilityChanged += (s, e) =>
            {
                Network[] networks = GetAllNetworks();
                if (networks.Length > 0)
                    networkCallback.OnAvailable(networks[0]);
                else
                    networkCallback.OnLost(null);
            };
        }

        public class NetworkCallback : Java.Lang.Object
        {
            public virtual void OnAvailable(Network network)
            {
            }

            public virtual void OnLost(Network network)
            {
            }

            public virtual void OnCapabilitiesChanged(Network network, NetworkCapabilities networkCapabilities)
            {
            }
        }
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        /// <summary>
        /// Whether this machine has a wireless interface that is up
        /// </summary>
        public bool IsWifiEnabled => NetworkInterface.GetAllNetworkInterfaces().Any(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && n.OperationalStatus == OperationalStatus.Up);
    }
}
