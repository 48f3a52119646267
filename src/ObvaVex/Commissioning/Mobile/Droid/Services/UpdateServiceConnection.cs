/*
 * Connects a DroidUpdateService to a bound FWUpdateService. It stores the binder and bound flag on
 * DroidUpdateService, then raises ServiceConnected or ServiceDisconnected so the caller can act
 * once the state is set.
 */
using Android.Content;
using Android.OS;
using System;

namespace ObvaVex.Commissioning.Mobile.Droid.Services
{
    class UpdateServiceConnection : Java.Lang.Object, IServiceConnection
    {
        #region Private Fields

        private DroidUpdateService droidUpdateService;

        #endregion

        #region Public Events

        public event EventHandler<EventArgs> ServiceConnected;
        public event EventHandler<EventArgs> ServiceDisconnected;

        #endregion

        #region CTOR

        public UpdateServiceConnection(DroidUpdateService droidUpdateService)
        {
            this.droidUpdateService = droidUpdateService;
        }

        #endregion

        #region IServiceConnection Implementation

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            // A binder of another type leaves Binder unchanged, but ServiceConnected is still
            // raised.
            if (service is UpdateServiceBinder binder)
            {
                droidUpdateService.Binder = binder;
                droidUpdateService.IsBound = true;
            }

            ServiceConnected?.Invoke(this, EventArgs.Empty);
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            // The old binder is disposed and cleared before listeners hear of the disconnect.
            droidUpdateService.Binder.Dispose();
            droidUpdateService.Binder = null;
            droidUpdateService.IsBound = false;
            ServiceDisconnected?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
