/*
 * Finds devices on the local networks by UDP broadcast. Discovery opens one socket per IPv4
 * address on each interface that is up and broadcasts a short probe from it. It then polls all
 * sockets for the given number of seconds. Replies starting with "ST1" are parsed into DeviceInfo,
 * and their address and port come from the sender. Errors are logged and end the scan early, but
 * devices gathered so far are still returned. Results are reduced to one per device Id, and a
 * loopback reply replaces a non-loopback one for the same Id.
 */
using System;
using ObvaVex.Services;
using System.Linq;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Net.NetworkInformation;

namespace ObvaVex.Communication
{
    public static class CommDiscovery
    {
        public class DeviceInfo
        {
            public string IPAddress;
            public int TCPPort;
            public string Name;
            public string Id;

            /// <summary>
            /// Splits the reply on ':'. Parts starting with '(' give the Id with parentheses
            /// trimmed, and any other part becomes the Name, so the last one wins. For example,
            /// "Meter:(A1)" gives Name "Meter" and Id "A1". A reply lacking either part yields
            /// null.
            /// </summary>
            public static DeviceInfo FromString(string response)
            {
                var info = new DeviceInfo();

                foreach (var str in response.Split(new char[] { ':' }))
                {
                    if (str.StartsWith("("))
                    {
                        info.Id = str.Trim(new char[] { '(', ')' });
                    }
                    else
                    {
                        info.Name = str;
                    }
                }

                if (string.IsNullOrEmpty(info.Name) || string.IsNullOrEmpty(info.Id))
                {
                    return null;
                }

                return info;
            }
        }

        /// <summary>
        /// Broadcast destination port. Each local socket binds to the next port up, 61132.
        /// </summary>
        private const int PORT = 61131;
        public static DeviceInfo[] Discovery(int secs = 2)
        {
            var sockets = new List<Socket>();
            var devices = new List<DeviceInfo>();

            try
            {
                foreach (var iface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (iface.OperationalStatus == OperationalStatus.Up)
                    {
                        foreach (var addr in iface.GetIPProperties().UnicastAddresses)
                        {
                            if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                // Binding each socket to one interface address makes the broadcast
                                // leave from that address. A socket error, such as the local port
                                // being taken, aborts the scan and is caught below.
                                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                                var endPoint = new IPEndPoint(IPAddress.Broadcast, PORT);
                                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, true);
                                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, true);
                                socket.Bind(new IPEndPoint(addr.Address, PORT + 1));
                                var sendbuf = Encoding.ASCII.GetBytes("Oi");
                                socket.SendTo(sendbuf, endPoint);
                                sockets.Add(socket);
                            }
                        }
                    }
                }

                var startTime = DateTime.Now;
                // Busy-polls every socket until the deadline with no sleep. Each socket's
                // Available count decides whether a read is attempted, so ReceiveFrom never blocks
                // here.
                while ((DateTime.Now.Subtract(startTime).TotalSeconds < secs))
                {
                    foreach (var socket in sockets)
                    {
                        if (socket.Available > 0)
                        {
                            // Each datagram is read into a 1000-byte buffer.
                            var byteData = new byte[1000];
                            EndPoint endPoint = new IPEndPoint(IPAddress.Any, PORT);
                            int count = socket.ReceiveFrom(byteData, ref endPoint);
                            var ip = endPoint as IPEndPoint;

                            if (ip != null)
                            {
                                var response = Encoding.ASCII.GetString(byteData, 0, count);
                                if (response.StartsWith("ST1"))
                                {
                                    response = response.Substring("ST1".Length);
                                    var info = DeviceInfo.FromString(response);
                                    if (info != null)
                                    {
                                        // The address and port are those of the replying sender,
                                        // not values from the reply text.
                                        info.IPAddress = ip.Address.ToString();
                                        info.TCPPort = ip.Port;
                                        devices.Add(info);
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (var s in sockets)
                {
                    s.Close();
                }
            }
            catch (Exception e)
            {
                // The scan stops at the first exception, and the error is only traced. Replies
                // already parsed are still filtered and returned.
                IoC.Instance.Resolve<ILoggerService>().Trace("DetectDevices is failed with following error: " + e.Message, null);
            }

            var filtered = new Dictionary<string, DeviceInfo>();

            foreach (var device in devices)
            {
                if(filtered.ContainsKey(device.Id))
                {
                    if(filtered[device.Id].IPAddress != "127.0.0.1" && device.IPAddress == "127.0.0.1")
                    {
                        filtered.Remove(device.Id);
                        filtered.Add(device.Id, device);
                    }
                }
                else
                {
                    filtered.Add(device.Id, device);
                }
            }

            return filtered.Values.ToArray();
        }
    }
}
