/*
 * Decides where delegates run by asking the abstract CheckAccess whether the caller is already on
 * the UI thread. The synchronous ExecuteOnUiThread overloads post to the main thread and block the
 * caller on a ManualResetEvent until the delegate finishes. The async variants either post and
 * return at once or await the main-thread call. ExecuteOnBackgroundThread works the other way: it
 * runs the delegate inline when off the UI thread and hands it to TaskUtils.DoAction otherwise.
 */
using ObvaVex.Components.Services;
using ObvaVex.Utils;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ObvaVex.Mobile.Services
{    

    public abstract class MobileDispatcherService : IDispatcherService
    {

        /// <summary>
        /// Every method treats true as meaning the caller is on the UI thread, and in that case
        /// runs the delegate inline.
        /// </summary>
        public abstract bool CheckAccess();


        #region ExecuteOnUiThread

        //If not in UI Thread - run in UI thread sync;
        public void ExecuteOnUiThread(Action action)
        {
            if (CheckAccess())
            {
                // Running inline here avoids a deadlock: if the UI thread posted to itself and
                // then waited, it would block the very thread that has to run the action.
                action();                
                return;
            }

            ManualResetEvent handle = new ManualResetEvent(false);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    // Set runs in finally so the waiting caller is released even when the action
                    // throws; the exception is not passed back to that caller.
                    handle.Set();
                }
            });
            handle.WaitOne();
            handle.Dispose();
        }

        #endregion

        #region ExecuteOnBackgroundThread
        //If in UI Thread - run in background
        public void ExecuteOnBackgroundThread(Action action)
        {
            if (!CheckAccess())
            {
                action();
                return;
            }

            TaskUtils.DoAction(action, nameof(ExecuteOnBackgroundThread));
        }
        #endregion

        #region ExecuteOnUiThread

        //If not in UI Thread - run in UI thread sync;
        public T ExecuteOnUiThread<T>(Func<T> action)
        {            
            T result = default(T);

            if (CheckAccess())
            {
                result = action();
                return result;
            }

            ManualResetEvent handle = new ManualResetEvent(false);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    result = action();
                }
                finally
                {
                    handle.Set();
                }
            });
            // The result is assigned on the main thread and read only after WaitOne returns. If
            // the action throws, the caller gets default(T), for example 0 for int.
            handle.WaitOne();            
            handle.Dispose();

            return result;
        }

        #endregion

        #region ExecuteOnUiThreadAsync

        //If not in UI thread, run on main thread async
        public void ExecuteOnUiThreadAsync(Action action)
        {
            if (CheckAccess())
            {
                action();
                return;
            }
            // Fire-and-forget: this returns before the action has run, so the caller cannot
            // observe its completion or its errors.
            Device.BeginInvokeOnMainThread(action);
        }

        //If not in UI thread, run on main thread async
        public async Task ExecuteOnUiThreadAsync(Func<Task> action)
        {
            if (CheckAccess())
            {
                await action();
                return;
            }
            await Device.InvokeOnMainThreadAsync(action);
        }

        #endregion

    }
}
