/*
 * The phone stand-in (see Phone.csproj). Usage:
 *   Phone [--content-manager <url>] [--controller <host:port>]
 * then one typed touch a line on standard input:
 *   tap <text> | type <label or placeholder> = <text> | toggle <label> | back | wait <seconds>
 *   nfc <tag image file> | ble <device name> <host:port>   (a Bluetooth device linked to a controller's RTU port)
 * The page is printed at the start and after each touch; the program ends at the end of its input.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Nfc;
using ObvaVex.CloudServices;
using Plugin.BluetoothLE;
using Xamarin.Forms.Platform.Host;

namespace Phone
{
    public static class Program
    {
        private static Activity current;

        public static void Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--content-manager")
                    ContentManagerApi.BaseAddress = args[i + 1];
                else if (args[i] == "--controller")
                    AddBleDevice("Controller", args[i + 1]);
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
                if (!Touch(line))
                    Console.WriteLine("(nothing to touch)");
                Settle();
                Console.WriteLine(FormsHost.OnMainThread(Screen.Print));
            }
        }

        private static void Launch(Type activityType, Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.Intent = intent;
            current = activity;
            activity.PerformCreate(null);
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
                    return FormsHost.OnMainThread(() => Screen.Tap(rest));
                case "type":
                    int equals = rest.IndexOf('=');
                    return equals > 0 && FormsHost.OnMainThread(() => Screen.Type(rest.Substring(0, equals).Trim(), rest.Substring(equals + 1).Trim()));
                case "toggle":
                    return FormsHost.OnMainThread(() => Screen.Toggle(rest));
                case "back":
                    FormsHost.OnMainThread(() => current.OnBackPressed());
                    return true;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest)));
                    return true;
                case "nfc":
                    Tag tag = Tag.FromImage(File.ReadAllBytes(rest));
                    NfcAdapter.BringTag(tag);
                    Settle();
                    File.WriteAllBytes(rest, tag.Image);
                    return true;
                case "ble":
                    string[] parts = rest.Split(' ');
                    AddBleDevice(parts[0], parts[1]);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A Bluetooth device whose UART carries the app's bytes to the controller stand-in's RTU port and its answers back
        /// </summary>
        private static void AddBleDevice(string name, string address)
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
            ((StandInAdapter)CrossBleAdapter.Current).AddDevice(device);
        }
    }
}
