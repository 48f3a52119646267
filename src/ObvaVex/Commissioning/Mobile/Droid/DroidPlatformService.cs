/*
 * Provides the Android values for the shared platform service: folders, app version, OS and an
 * internet reachability check. It also forwards network up and down callbacks from a receiver as
 * connection status changes. Reachability is tested by opening every configured site in parallel,
 * and the device counts as online once any of them answers within the timeout.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Content;
using Android.Net;
using ObvaVex.Components.Services;
using System.Net;
using Android.Net.Wifi;
using ObvaVex.Commissioning.Mobile.Droid.Receivers;
using ObvaVex.Utils;
using System.Threading.Tasks;

namespace ObvaVex.Commissioning.Mobile.Droid
{
    public class DroidPlatformService : DefaultPlatformService, INetworkStateReceiverListener
    {
        public override string ApplicationDataDirectory => System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        public override string DocumentsDirectory => System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
        /// <summary>
        /// The reserved directory is the documents directory.
        /// </summary>
        public override string ApplicationReservedDirectory => DocumentsDirectory;
        public override string AssemblyVersion
        {
            get
            {
                try
                {
                    // The version name of the installed package, or an empty string if the lookup
                    // throws.
                    return Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionName;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }
        public override PlatformOS CurrentPlatformOS => PlatformOS.Android;
        private ConnectivityManager connectivityManager = Android.App.Application.Context.GetSystemService("connectivity") as ConnectivityManager;

        public override bool IsConnected(int timeout)
        {
            return TryConnect(timeout);
        }

        /// <summary>
        /// Returns true when at least one site could be opened before the timeout, in milliseconds,
        /// ran out; sites still pending at that point count as unreachable.
        /// </summary>
        public static bool TryConnect(int timeout)
        {
            // The sites come from a setting (OBVAVEX_REACHABILITY_URLS, ;-separated); by default the content manager's address
            string[] sites = (System.Environment.GetEnvironmentVariable("OBVAVEX_REACHABILITY_URLS") ?? ObvaVex.CloudServices.ContentManagerApi.BaseAddress).Split(';');
            List<Task<bool>> asyncs = new List<Task<bool>>();
            foreach (var site in sites)
            {
                // Each site is probed on its own task, and only the opening of a response counts;
                // the body is never read.
                var async = TaskUtils.DoAction(() =>
                 {
                     WebClient wc = null;
                     try
                     {
                         using (wc = new WebClient())
                         {
                             // Revalidate makes any cached copy be checked with the server, so a
                             // cached response alone cannot count as a connection.
                             wc.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.Revalidate);
                             using (wc.OpenRead(site))
                             {
                                 return true;
                             }
                         }
                     }
                     catch
                     {
                         return false;
                     }
                     finally
                     {
                         wc?.Dispose();
                     }

                 }, "TryConnect");

                asyncs.Add(async);
            }

            // Wait for one task to succeed or for all tasks to finish
            Task[] tasks = asyncs.ToArray();
            var success = new TaskCompletionSource<bool>();
            // Continuations only run for tasks that finished without faulting; the first true
            // result completes success, and later ones are ignored by TrySetResult.
            foreach (var a in asyncs)
                a.ContinueWith(t => { if (t.Result) success.TrySetResult(true); }, TaskContinuationOptions.OnlyOnRanToCompletion);
            // With a 1000 ms timeout and three sites where one answers after 200 ms, waiting ends
            // at about 200 ms; if all sites fail quickly, WhenAll ends it early; otherwise it ends
            // after 1000 ms.
            Task.WaitAny(new Task[] { success.Task, Task.WhenAll(tasks) }, timeout);

            bool connected = false;
            // Only completed tasks are read, so Result never blocks here; tasks still running are
            // left as they are.
            foreach (Task<bool> task in asyncs)
            {
                if (task.IsCompleted)
                {
                    connected |= task.Result;
                    task.Dispose();
                }
            }

            return connected;
        }

        public void NetworkAvailable()
        {
            OnConnectionStatusChanged(true);
        }

        public void NetworkUnavailable()
        {
            OnConnectionStatusChanged(false);
        }
    }
}
