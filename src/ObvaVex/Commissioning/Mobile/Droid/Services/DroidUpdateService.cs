/*
 * Starts a firmware update by binding to FWUpdateService and, once the binding connects, running
 * the update through the bound service. UpdateServiceConnection fills in Binder and IsBound before
 * its ServiceConnected event fires, so the handler here can reach the service. A partial wake lock
 * is held from the connection until the update calls back, which keeps the CPU running while the
 * screen is off.
 */
using Android.Content;
using Android.OS;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Components.Services;
using System;

namespace ObvaVex.Commissioning.Mobile.Droid.Services
{
    public class DroidUpdateService : IUpdateService
    {
        #region Public Properties

        /// <summary>
        /// Set and cleared by UpdateServiceConnection as the binding connects and disconnects.
        /// </summary>
        public UpdateServiceBinder Binder { get; set; }

        public bool IsBound { get; set; }

        #endregion

        #region IUpdateService Implementation

        public void Update(MobileWorkspace mobileWorkspace, Action<string> onFinish, byte[] file, LoadingOperation operation)
        {
            Android.App.Activity mainAct = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;

            var powerManager = (PowerManager)mainAct.GetSystemService(Context.PowerService);
            var wlock = powerManager.NewWakeLock(WakeLockFlags.Partial, nameof(DroidUpdateService));

            Intent fwUpdateServiceIntent = new Intent(mainAct, typeof(FWUpdateService));

            UpdateServiceConnection updateConnection = new UpdateServiceConnection(this);

            updateConnection.ServiceConnected += (sender, e) =>
                                                 {
                                                     // The lock is taken only once the service is
                                                     // connected, so a binding that never connects holds
                                                     // no lock.
                                                     wlock.Acquire();
                                                     Binder?.Service?.ExecuteUpdateAsync(mobileWorkspace, (s) =>
                                                     {
                                                         try
                                                         {
                                                             onFinish?.Invoke(s);
                                                         }
                                                         finally
                                                         {
                                                             // The lock is released in finally, so an exception
                                                             // thrown by onFinish still frees the CPU.
                                                             wlock.Release();
                                                         }
                                                     }, file, operation);
                                                 };

            // AutoCreate starts FWUpdateService if it is not already running; each Update call
            // binds through a new connection.
            mainAct.BindService(fwUpdateServiceIntent, updateConnection, Bind.AutoCreate);
        }

        #endregion
    }
}
