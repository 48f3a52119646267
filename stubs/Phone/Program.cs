/*
 * The phone stand-in (see Phone.csproj). Usage:
 *   Phone [--content-manager <url>] [--controller <host:port> [password]]
 * then one typed touch a line on standard input:
 *   tap <text> | type <label or placeholder> = <text> | toggle <label> | back | wait <seconds>
 *   nfc <tag image file> (at the phone until the next touch) | ble <device name> <host:port> [password]   (a Bluetooth device linked to a controller's RTU port)
 *   webmi <request> [name=value ...]   (the request the web page on show would send to the in-app web server)
 * The page is printed at the start and after each touch; the program ends at the end of its input.
 * The app's personal, documents and application-data folders lie in its data folder (AndroidHost.DataDirectory).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Nfc;
using Android.Views;
using Android.Widget;
using ObvaVex.CloudServices;
using ObvaVex.Commissioning.Mobile.UI.CustomControls;
using Plugin.BluetoothLE;
using Xamarin.Forms.Platform.Host;

namespace Phone
{
    public static class Program
    {
        /// <summary>Device-settings service of the Bluetooth device, as CommChannelBluetoothLE names it</summary>
        private static readonly Guid DeviceService = Guid.Parse("EFAD0001-1BDF-4559-872E-B7947C44EBD8");
        private static readonly Guid DeviceName = Guid.Parse("EFAD0004-1BDF-4559-872E-B7947C44EBD8");
        private static readonly Guid WritePassword = Guid.Parse("EFAD0008-1BDF-4559-872E-B7947C44EBD8");
        private static readonly Guid PasswordOk = Guid.Parse("EFAD000A-1BDF-4559-872E-B7947C44EBD8");

        private static readonly HttpClient web = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private static readonly ConditionalWeakTable<CustomWebView, string> loaded = new ConditionalWeakTable<CustomWebView, string>();
        private static Activity current;
        private static Tag tagInField;
        private static string tagFile;

        public static void Main(string[] args)
        {
            MakeAppFolders();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--content-manager")
                    ContentManagerApi.BaseAddress = args[i + 1];
                else if (args[i] == "--controller")
                    AddBleDevice("Controller", args[i + 1], i + 2 < args.Length && !args[i + 2].StartsWith("--") ? args[++i + 1] : null);
            }

            AndroidHost.ActivityStarter = (context, intent) =>
            {
                if (intent.Component?.Class.Type != null)
                    Launch(intent.Component.Class.Type, intent);
                else
                    Console.WriteLine($"[intent] {intent}");
            };
            Launch(typeof(ObvaVex.Commissioning.Mobile.Droid.SplashScreen), new Intent());
            Settle();
            Console.WriteLine(FormsHost.OnMainThread(Screen.Print));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                TakeTagAway();
                if (!Touch(line))
                    Console.WriteLine("(nothing to touch)");
                Settle();
                LoadWebViews();
                Console.WriteLine(FormsHost.OnMainThread(Screen.Print));
                if (PopupMenu.Shown != null)
                    Console.WriteLine("popup menu: " + string.Join(" | ", MenuItems(PopupMenu.Shown).Select(item => item.TitleFormatted)));
            }
            TakeTagAway();
        }

        /// <summary>
        /// The items of a popup menu (none without a menu)
        /// </summary>
        private static IEnumerable<IMenuItem> MenuItems(PopupMenu menu) =>
            Enumerable.Range(0, menu?.Menu.Size() ?? 0).Select(index => menu.Menu.GetItem(index));

        /// <summary>
        /// The tag brought by the last nfc touch stays at the phone until the next touch: then it leaves, and its image,
        /// with what the app wrote, goes back to its file
        /// </summary>
        private static void TakeTagAway()
        {
            if (tagInField == null)
                return;
            tagInField.TakeAway();
            File.WriteAllBytes(tagFile, tagInField.Image);
            tagInField = null;
        }

        /// <summary>
        /// No browser runs here: the page of a web view whose address changed is fetched as the phone's would load it,
        /// and the view is told that it loaded or failed
        /// </summary>
        private static void LoadWebViews()
        {
            foreach (CustomWebView view in FormsHost.OnMainThread(Screen.WebViews))
            {
                string uri = FormsHost.OnMainThread(() => view.Uri);
                if (uri == null || (loaded.TryGetValue(view, out string last) && last == uri))
                    continue;
                loaded.AddOrUpdate(view, uri);
                bool ok;
                try
                {
                    var address = new Uri(uri);
                    ok = address.IsFile ? File.Exists(address.LocalPath) : web.GetAsync(address).Result.IsSuccessStatusCode;
                }
                catch (Exception)
                {
                    ok = false;
                }
                FormsHost.OnMainThread(() => { if (ok) view.NotifyPageContentLoaded(); else view.NotifyError(); });
                Settle();
            }
        }

        /// <summary>
        /// On a phone, the personal, documents, application-data and local-data folders are the app's own: here they lie
        /// in its data folder, made before the app starts
        /// </summary>
        private static void MakeAppFolders()
        {
            string data = Path.GetFullPath(AndroidHost.DataDirectory);
            AndroidHost.DataDirectory = data;
            Environment.SetEnvironmentVariable("HOME", data);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(data, ".config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(data, ".local", "share"));
            foreach (Environment.SpecialFolder folder in new[] { Environment.SpecialFolder.Personal, Environment.SpecialFolder.ApplicationData, Environment.SpecialFolder.LocalApplicationData })
                Directory.CreateDirectory(Environment.GetFolderPath(folder, Environment.SpecialFolderOption.DoNotVerify));
        }

        private static void Launch(Type activityType, Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.Intent = intent;
            current?.PerformPause();
            current = activity;
            activity.PerformCreate(null);
            if (current == activity)
                activity.PerformResume();
        }

        /// <summary>
        /// Lets the app's work on the main thread and in the background settle before the page is printed
        /// </summary>
        private static void Settle() => Thread.Sleep(1000);

        private static bool Touch(string line)
        {
            string command = line.Split(' ')[0];
            string rest = line.Substring(command.Length).Trim();
            switch (command)
            {
                case "tap":
                    PopupMenu menu = PopupMenu.Shown;
                    IMenuItem item = MenuItems(menu).FirstOrDefault(i => i.TitleFormatted.ToString() == rest);
                    if (item != null)
                        FormsHost.OnMainThread(() => menu.PerformItemClick(item));
                    return item != null || FormsHost.OnMainThread(() => Screen.Tap(rest));
                case "type":
                    int equals = rest.IndexOf('=');
                    return equals > 0 && FormsHost.OnMainThread(() => Screen.Type(rest.Substring(0, equals).Trim(), rest.Substring(equals + 1).Trim()));
                case "toggle":
                    return FormsHost.OnMainThread(() => Screen.Toggle(rest));
                case "back":
                    if (PopupMenu.Shown != null)
                        FormsHost.OnMainThread(PopupMenu.Shown.Dismiss);
                    else
                        FormsHost.OnMainThread(() => current.OnBackPressed());
                    return true;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest)));
                    return true;
                case "nfc":
                    tagInField = Tag.FromImage(File.ReadAllBytes(rest));
                    tagFile = rest;
                    NfcAdapter.BringTag(tagInField);
                    return true;
                case "ble":
                    string[] parts = rest.Split(' ');
                    AddBleDevice(parts[0], parts[1], parts.Length > 2 ? parts[2] : null);
                    return true;
                case "webmi":
                    return WebMI(rest);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Sends to the in-app web server of the web view on show the webMI request its page's script would send (a POST of
        /// the form fields to webMI/?request); the answer is printed when it comes, as some requests wait on the user
        /// </summary>
        private static bool WebMI(string line)
        {
            string page = FormsHost.OnMainThread(Screen.WebAddress);
            string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (page == null || parts.Length == 0)
                return false;
            string body = string.Join("&", parts.Skip(1).Select(field =>
            {
                int equals = field.IndexOf('=');
                return equals < 0 ? field : field.Substring(0, equals + 1) + Uri.EscapeDataString(field.Substring(equals + 1));
            }));
            web.PostAsync(new Uri(new Uri(page), "/webMI/?" + parts[0]), new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded"))
                .ContinueWith(async answer => Console.WriteLine($"[webmi {parts[0]}] " + (answer.IsFaulted ? answer.Exception.GetBaseException().Message : await answer.Result.Content.ReadAsStringAsync())));
            return true;
        }

        /// <summary>
        /// A Bluetooth device whose UART carries the app's bytes to the controller stand-in's RTU port and its answers back,
        /// with the device-settings service: its name (16 bytes and a checksum that makes their sum zero), the password
        /// written and whether it is the device's (read 1; any is, when the device has none)
        /// </summary>
        private static void AddBleDevice(string name, string address, string password)
        {
            string[] hostPort = address.Split(':');
            var device = new StandInDevice(name);
            NetworkStream stream = null;
            StandInGattCharacteristic read = null;
            read = device.AddUart(bytes =>
            {
                if (stream == null)
                {
                    stream = new TcpClient(hostPort[0], int.Parse(hostPort[1])).GetStream();
                    new Thread(() =>
                    {
                        var buffer = new byte[256];
                        int count;
                        while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                            read.Notify(buffer.Take(count).ToArray());
                    }) { IsBackground = true }.Start();
                }
                stream.Write(bytes, 0, bytes.Length);
                return null;
            });
            StandInGattService settings = device.AddService(DeviceService, "device settings");
            settings.AddCharacteristic(DeviceName, "device name", onWrite: bytes =>
            {
                if (bytes.Length == 17 && bytes.Sum(b => b) % 256 == 0)
                    device.Name = Encoding.UTF8.GetString(bytes, 0, 16).Trim(' ', '\0');
                return null;
            });
            StandInGattCharacteristic passwordOk = settings.AddCharacteristic(PasswordOk, "password accepted");
            device.WhenStatusChanged().Where(status => status == ConnectionStatus.Connected).Subscribe(_ => passwordOk.Value = new byte[] { (byte)(password == null ? 1 : 0) });
            settings.AddCharacteristic(WritePassword, "password", onWrite: bytes =>
            {
                passwordOk.Value = new byte[] { (byte)(password == null || Encoding.UTF8.GetString(bytes) == password ? 1 : 0) };
                return null;
            });
            ((StandInAdapter)CrossBleAdapter.Current).AddDevice(device);
        }
    }
}
