using CsvHelper;
using Makaretu.Dns;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Communication;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Utils;
using Plugin.BluetoothLE;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Input;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    /// <summary>
    /// Landing page when no workspace is loaded: offers the ways to connect (<see cref="ConnectionType"/>)
    /// and starts the workspace load of the chosen one.
    /// </summary>
    public class ConnectionViewModel : BaseMobileNavigableViewModel
    {
        /// <summary>
        /// Seconds the bluetooth scan lasts.
        /// </summary>
        private const int SCAN_SECONDS = 5;

        /// <summary>
        /// Modbus TCP port used when the typed address has none.
        /// </summary>
        private const int MODBUS_TCP_PORT = 502;

        /// <summary>
        /// DNS-SD service type the cpCO web servers announce over mDNS.
        /// </summary>
        public const string CPCO_WEB_SERVICE_TYPE = "_cpcoweb._tcp";

        /// <summary>
        /// Milliseconds the mDNS browse for cpCO web servers lasts.
        /// </summary>
        private const int MDNS_BROWSE_MILLISECONDS = 3000;

        /// <summary>
        /// Choice of the wifi list that connects over Modbus TCP to a typed address.
        /// </summary>
        private const string MODBUS_TCP_CHOICE = "Modbus TCP";

        /// <summary>
        /// A cpCO web server found over mDNS: its instance name, address ("host:port") and TXT records ("key=value").
        /// </summary>
        private class CpcoWebServer
        {
            public string Name;
            public string Address;
            public IList<string> Txt;

            public string this[string key] => Txt.Select(entry => entry.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2 && pair[0].Equals(key, StringComparison.OrdinalIgnoreCase))
                .Select(pair => pair[1]).FirstOrDefault();
        }

        private ICommand connect;

        /// <summary>
        /// Gets the ways to connect offered to the user.
        /// </summary>
        public IEnumerable<ConnectionType> ConnectionTypes { get; } =
            Enum.GetValues(typeof(ConnectionType)).Cast<ConnectionType>().Where(type => type != ConnectionType.none).ToArray();

        /// <summary>
        /// Gets the command that connects in the way given as parameter.
        /// </summary>
        public ICommand Connect => connect ?? (connect = new DelegateCommand<ConnectionType>(type => TaskUtils.DoAction(() => DoConnect(type), nameof(Connect))));

        public ConnectionViewModel()
        {
            PageTitle = ApplicaStrings.Connect;
        }

        private void DoConnect(ConnectionType type)
        {
            switch (type)
            {
                case ConnectionType.bluetooth:
                    ConnectBluetooth();
                    break;
                case ConnectionType.wifi:
                    ConnectWifi();
                    break;
                case ConnectionType.nfc:
                    ConnectNfc();
                    break;
                case ConnectionType.remote:
                    var changeDevice = IoC.Instance.Resolve<ChangeDeviceViewModel>();
                    changeDevice.ShowInChildPage = true;
                    changeDevice.Appear();
                    break;
            }
        }

        /// <summary>
        /// Scans, lets the user pick a device and loads the workspace over a BLE channel.
        /// </summary>
        private void ConnectBluetooth()
        {
            var devices = CrossBleAdapter.Current.Scan()
                .Select(result => result.Device)
                .Where(device => !string.IsNullOrEmpty(device.Name))
                .TakeUntil(DateTimeOffset.Now.AddSeconds(SCAN_SECONDS))
                .ToList().Wait()
                .GroupBy(device => device.Uuid).Select(group => group.First()).ToList();

            var name = DialogService.SelectInput(new DialogInputSettings(ApplicaStrings.Device, ApplicaStrings.Bluetooth, devices.Select(device => device.Name).ToList()))?.FirstOrDefault();
            var selected = devices.FirstOrDefault(device => device.Name == name);
            if (selected == null)
                return;

            var channel = new CommChannelBluetoothLE
            {
                // The device asks for its password: try what the user types until it is accepted or cancelled
                AuthFunc = (uuid, tryPassword) =>
                {
                    string password;
                    while ((password = DialogService.RequestInput(new DialogInputSettings(ApplicaStrings.InsertBluetoothPasswordRequest, selected.Name, DialogInputType.Password))) != null)
                    {
                        if (tryPassword(password))
                            return true;
                        DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.InvalidPassword, null, DialogMessageType.Error, DialogButton.OK));
                    }
                    return false;
                }
            };

            if (channel.Connect(selected) != Err.Ok)
            {
                DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.Error, null, DialogMessageType.Error, DialogButton.OK));
                return;
            }

            MobileWorkspace.BleDeviceName = selected.Name;
            // Over BLE the load needs the device's Report Slave ID answer up front
            MobileWorkspace.ConnectionType = ConnectionType.bluetooth;
            MobileWorkspace.LoadWorkspaceModbus(channel, false, false, false, MobileWorkspace.GetReportSlaveID(channel, 0));
        }

        /// <summary>
        /// Offers the cpCO web servers found over mDNS and Modbus TCP; a server picked loads its workspace
        /// (<see cref="ConnectCpcoWeb"/>), otherwise the workspace is loaded over Modbus TCP from the address
        /// ("host" or "host:port") the user types.
        /// </summary>
        private void ConnectWifi()
        {
            var servers = DiscoverCpcoWebServers();
            if (servers.Count > 0)
            {
                var choice = DialogService.SelectInput(new DialogInputSettings(ApplicaStrings.Device, ApplicaStrings.Connect,
                    servers.Select(server => server.Name).Concat(new[] { MODBUS_TCP_CHOICE }).ToList()))?.FirstOrDefault();
                if (choice == null)
                    return;
                var selected = servers.FirstOrDefault(server => server.Name == choice);
                if (selected != null)
                {
                    ConnectCpcoWeb(selected);
                    return;
                }
            }

            var address = DialogService.RequestInput(new DialogInputSettings("IP", ApplicaStrings.Connect, (Func<string, string>)null))?.Trim();
            if (string.IsNullOrEmpty(address))
                return;

            var parts = address.Split(':');
            var channel = new CommChannelTcp();
            channel.TcpConfig.HostName = parts[0];
            channel.TcpConfig.HostPort = parts.Length > 1 && int.TryParse(parts[1], out int port) ? port : MODBUS_TCP_PORT;

            if (channel.Connect() != Err.Ok)
            {
                DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.Error, null, DialogMessageType.Error, DialogButton.OK));
                return;
            }

            MobileWorkspace.ConnectionType = ConnectionType.wifi;
            MobileWorkspace.LoadWorkspaceModbus(channel, false, false, false, null);
        }

        /// <summary>
        /// Browses the local link over mDNS for cpCO web servers (<see cref="CPCO_WEB_SERVICE_TYPE"/>) for a few seconds.
        /// </summary>
        private static List<CpcoWebServer> DiscoverCpcoWebServers()
        {
            var records = new List<ResourceRecord>();
            var senders = new Dictionary<DomainName, IPAddress>();
            try
            {
                using (var mdns = new MulticastService())
                {
                    // Kept before the discovery's own handler sees the answer, so that an instance found has its details here
                    mdns.AnswerReceived += (sender, e) =>
                    {
                        lock (records)
                        {
                            records.AddRange(e.Message.Answers.Concat(e.Message.AdditionalRecords));
                            foreach (var srv in e.Message.Answers.Concat(e.Message.AdditionalRecords).OfType<SRVRecord>())
                                senders[srv.Name] = e.RemoteEndPoint?.Address;
                        }
                    };
                    using (var discovery = new ServiceDiscovery(mdns))
                    {
                        // An instance whose answer lacked its details is asked for them
                        discovery.ServiceInstanceDiscovered += (sender, e) =>
                        {
                            bool known;
                            lock (records)
                                known = records.OfType<SRVRecord>().Any(srv => srv.Name == e.ServiceInstanceName);
                            if (!known)
                                mdns.SendQuery(e.ServiceInstanceName, DnsClass.IN, DnsType.ANY);
                        };
                        mdns.Start();
                        discovery.QueryServiceInstances(CPCO_WEB_SERVICE_TYPE);
                        Thread.Sleep(MDNS_BROWSE_MILLISECONDS);
                    }
                    mdns.Stop();
                }
            }
            catch (Exception e)
            {
                ObvaVex.Commissioning.Utils.DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] mDNS browse failed: {e.Message}");
            }

            lock (records)
            {
                var service = new DomainName($"{CPCO_WEB_SERVICE_TYPE}.local");
                return records.OfType<PTRRecord>().Where(ptr => ptr.Name == service).Select(ptr => ptr.DomainName).Distinct()
                    .Select(instance =>
                    {
                        var srv = records.OfType<SRVRecord>().FirstOrDefault(r => r.Name == instance);
                        if (srv == null)
                            return null;
                        var address = records.OfType<ARecord>().FirstOrDefault(a => a.Name == srv.Target)?.Address
                            ?? records.OfType<AAAARecord>().FirstOrDefault(a => a.Name == srv.Target)?.Address
                            ?? (senders.TryGetValue(srv.Name, out IPAddress from) ? from : null);
                        if (address == null)
                            return null;
                        return new CpcoWebServer
                        {
                            Name = instance.Labels.FirstOrDefault() ?? instance.ToString(),
                            Address = new UriBuilder("http", address.ToString(), srv.Port).Uri.Authority,
                            Txt = records.OfType<TXTRecord>().Where(txt => txt.Name == instance).SelectMany(txt => txt.Strings).Distinct().ToList(),
                        };
                    })
                    .Where(server => server != null)
                    .GroupBy(server => server.Name).Select(group => group.First())
                    .ToList();
            }
        }

        /// <summary>
        /// Loads the workspace of a cpCO web server: its product from its TXT records, its variables from its getvar.csv.
        /// </summary>
        private void ConnectCpcoWeb(CpcoWebServer server)
        {
            string oemID = server["OemId"] ?? server["OV_OemId"];
            string projectGUID = server["ProjectGuid"];
            string version = server["Version"];
            string machineCode = server["MachineCode"] ?? server["OV_MachineCode"];
            string[] parametersNames = GetCpcoWebVariableNames(server.Address);
            if (!Guid.TryParse(oemID, out _) || !Guid.TryParse(projectGUID, out _) || string.IsNullOrEmpty(version) || parametersNames == null)
            {
                DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.Error, null, DialogMessageType.Error, DialogButton.OK));
                return;
            }

            MobileWorkspace.ConnectionType = ConnectionType.wifi;
            MobileWorkspace.LoadWorkspaceCpcoWeb(oemID, projectGUID, version, machineCode ?? string.Empty, parametersNames, server.Address, server.Txt);
        }

        /// <summary>
        /// The names of every variable of a cpCO web server (getvar.csv asked with no variable answers them all); null on failure.
        /// </summary>
        private static string[] GetCpcoWebVariableNames(string address)
        {
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                using (var response = client.GetAsync($"http://{address}/getvar.csv").Result)
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                        return null;
                    using (var reader = new StringReader(response.Content.ReadAsStringAsync().Result))
                    using (var csv = new CsvReader(reader, CsvUtils.GetDefaultConfiguration()))
                    {
                        var names = new List<string>();
                        if (csv.Read() && csv.ReadHeader())
                        {
                            while (csv.Read())
                                names.Add(csv.GetField("name"));
                        }
                        return names.ToArray();
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Opens the NFC read popup; the header read from the tag loads the workspace.
        /// </summary>
        private void ConnectNfc()
        {
            var popup = IoC.Instance.Resolve<NfcPopupViewModel>();
            EventHandler<NFC.Events.NFCHeaderEventArg> headerRead = null;
            headerRead = (sender, e) =>
            {
                NFCManager.NfcReadHeaderCompleted -= headerRead;
                DispatcherService.ExecuteOnUiThread(popup.Disappear);
                MobileWorkspace.ConnectionType = ConnectionType.nfc;
                // The product's workspace, then its values from the tag still at the phone
                if (MobileWorkspace.LoadWorkspaceNFC(e.NfcHeader))
                    NFCManager.ReadRequest();
            };
            NFCManager.NfcReadHeaderCompleted += headerRead;

            popup.Title = ApplicaStrings.ApproachNFCToRead;
            popup.CancelAction = () => NFCManager.NfcReadHeaderCompleted -= headerRead;
            popup.NfcRequest = NfcRequest.Read;
            DispatcherService.ExecuteOnUiThread(popup.Appear);
        }
    }
}
