/*
 * Renderer stand-in (see Forms.Host.csproj): Init gives Xamarin.Forms the platform services a phone's Forms.Init
 * would. The main thread is one dispatcher thread of this process; timers run on it too.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Host
{
    public static class FormsHost
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private static Thread mainThread;

        /// <summary>
        /// Whether Init ran
        /// </summary>
        public static bool IsInitialized => mainThread != null;

        /// <summary>
        /// Sets up Xamarin.Forms on this machine; the assemblies given are searched for the app's exported types
        /// </summary>
        public static void Init(params Assembly[] assemblies)
        {
            if (IsInitialized)
                return;

            mainThread = new Thread(() =>
            {
                foreach (Action action in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine(ex);
                    }
                }
            }) { IsBackground = true, Name = "Main" };
            mainThread.Start();

            Device.Info = new HostDeviceInfo();
            Device.PlatformServices = new HostPlatformServices(assemblies);
            DependencyService.Register<ISystemResourcesProvider, HostSystemResourcesProvider>();
        }

        /// <summary>
        /// Runs an action on the main thread and waits for it
        /// </summary>
        public static T OnMainThread<T>(Func<T> func)
        {
            if (Thread.CurrentThread == mainThread)
                return func();

            var done = new TaskCompletionSource<T>();
            queue.Add(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void OnMainThread(Action action) => OnMainThread(() => { action(); return true; });

        private class HostPlatformServices : IPlatformServices
        {
            private readonly Assembly[] assemblies;

            public HostPlatformServices(Assembly[] assemblies)
            {
                this.assemblies = assemblies.Concat(new[] { typeof(Application).Assembly }).Distinct().ToArray();
            }

            public bool IsInvokeRequired => Thread.CurrentThread != mainThread;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => queue.Add(action);

            public Ticker CreateTicker() => new HostTicker();

            public Assembly[] GetAssemblies() => assemblies;

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 12;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var client = new HttpClient())
                    return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the renderer stand-in");

            public void OpenUriAction(Uri uri) => Console.WriteLine($"[open] {uri}");

            public void QuitApplication() => Console.WriteLine("[quit]");

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => queue.Add(() =>
                {
                    if (!callback())
                        timer.Dispose();
                    else
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                }), null, interval, Timeout.InfiniteTimeSpan);
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        }

        private class HostTicker : Ticker
        {
            private Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => queue.Add(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }

        private class HostDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        private class HostSystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var dictionary = new ResourceDictionary();
                foreach (string key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey, Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
                    dictionary[key] = new Style(typeof(Label));
                return dictionary;
            }
        }
    }
}
