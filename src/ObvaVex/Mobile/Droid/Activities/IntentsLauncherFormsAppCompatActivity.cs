/*
 * Lets Xamarin.Forms code start Android activities for a result in two ways:
 * StartActivityWaitForResult blocks its thread on a wait handle, and StartAsyncActivity registers
 * a callback. Each request is keyed by a code derived from its Intent and kept in one of two
 * dictionaries. OnActivityResult looks the code up and removes the entry, then either stores the
 * result and signals the handle or invokes the callback. StartIntentRequest supplies the code, and
 * its subclasses carry the wait handle with its result slot, or the callback.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.App;
using Android.OS;
using Android.Runtime;
using ObvaVex.Mobile.Activities.Utils;
using ObvaVex.Mobile.Contracts;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

namespace ObvaVex.Mobile.Activities {

    /// <summary>
    /// Activity inheriting from FormsAppCompatActivity that let's Intents to run for Results (Startup normal / or by App link)
    /// </summary>
    public abstract class IntentsLauncherFormsAppCompatActivity : FormsAppCompatActivity, IIntentsLauncher {

        /// <summary>
        /// Pending blocking requests by RequestCode. An entry lives from StartActivityWaitForResult
        /// until the matching OnActivityResult.
        /// </summary>
        private readonly Dictionary<int, StartSyncIntentRequest> syncActivityRequests = new Dictionary<int, StartSyncIntentRequest>();
        /// <summary>
        /// Pending callback requests. OnActivityResult checks the sync table first, so a code
        /// present in both tables is treated as sync.
        /// </summary>
        private readonly Dictionary<int, StartAsyncIntentRequest> asyncActivityRequests = new Dictionary<int, StartAsyncIntentRequest>();
        
        /// <summary>
        /// Starts an intent to an activity and waits for the result. Fires OnActivityResult of the FormsAppCompatActivity.
        /// </summary>
        /// <param name="intent">The intent to be sent to the target Activity</param>
        /// <returns>The intent retrieved from the Activity</returns>
        public Intent StartActivityWaitForResult(Intent intent) {
            // 1) Create a request 
            StartSyncIntentRequest request = new StartSyncIntentRequest(intent);

            // 2) store the request using the request code as key
            lock (syncActivityRequests) {
                syncActivityRequests.Add(request.RequestCode, request);
            }

            // 3) Start activity waiting for result
            StartActivityForResult(intent, request.RequestCode);

            // 4) Wait for activity completed by waiting the request signal ( has to be signaled in onActivityResult )
            request.Completed.WaitOne();

            // Null unless the activity ended with Result.Ok. The wait has no timeout, and
            // OnActivityResult, which releases it, is an activity callback run on the main thread,
            // so this method must be called from another thread.
            return request.ResultData;
        }

        /// <summary>
        /// Starts an intent to an activity and adds an action on completed to be fired when result (OnActivityResult) is thrown.
        /// </summary>
        /// <param name="intent">The intent to be sent to the target Activity</param>
        /// <param name="actionOnCompleted">The action to be performed when the target Activity completes</param>
        public void StartAsyncActivity(Intent intent, Action<Result, Intent> actionOnCompleted) {
            // The constructor throws ArgumentNullException for a null intent or callback before
            // anything is stored.
            StartAsyncIntentRequest request = new StartAsyncIntentRequest(intent, actionOnCompleted);
            // Dictionary.Add throws ArgumentException if a request with the same RequestCode is
            // still pending in this table; the sync method has the same rule.
            asyncActivityRequests.Add(request.RequestCode, request);
            // Returns at once; the callback runs later from OnActivityResult.
            StartActivityForResult(intent, request.RequestCode);
        }

        /// <summary>
        /// Activity result for intent calling.
        /// </summary>
        /// <param name="requestCode">The call request code</param>
        /// <param name="resultCode">The result Code</param>
        /// <param name="data">The result data</param>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) {
            // Base handling runs first, and codes found in neither table get nothing more.
            base.OnActivityResult(requestCode, resultCode, data);
            // Entries are removed before completion, so each request completes at most once.
            // Unlike the sync path, the async callback receives every resultCode, Canceled
            // included, together with data.
            StartSyncIntentRequest syncRequest;
            bool isSync;
            lock (syncActivityRequests) {
                isSync = syncActivityRequests.TryGetValue(requestCode, out syncRequest);
                if (isSync) syncActivityRequests.Remove(requestCode);
            }
            if (isSync) {
                //StartSync request on hold
                
                // Do not trigger callback when result is negative
                if (resultCode == Result.Ok) syncRequest.ResultData = data;
                // ResultData is assigned before Set, so the thread woken in
                // StartActivityWaitForResult reads the final value.
                syncRequest.Completed.Set();
                return;
            }else if (asyncActivityRequests.TryGetValue(requestCode, out StartAsyncIntentRequest asyncRequest)) {
                //StartAsync request on hold
                asyncActivityRequests.Remove(requestCode);

                // Trigger callback
                asyncRequest.ActionOnCompleted(resultCode, data);
            }
        }
    }
}

namespace ObvaVex.Mobile.Activities.Utils
{
    /// <summary>
    /// Implementation of StartIntentRequest to process the result when the Target Activity is completed.
    /// </summary>
    public class StartAsyncIntentRequest : StartIntentRequest
    {
        /// <summary>
        /// Assigned once in the constructor and never null.
        /// </summary>
        private readonly Action<Result, Intent> actionOnCompleted;
        public Action<Result, Intent> ActionOnCompleted { get { return actionOnCompleted; } }

        public StartAsyncIntentRequest(Intent intent, Action<Result, Intent> actionOnCompleted) : base(intent)
        {
            if (actionOnCompleted == null) throw new ArgumentNullException(nameof(actionOnCompleted));
            this.actionOnCompleted = actionOnCompleted;
        }
    }
}

namespace ObvaVex.Mobile.Activities.Utils
{
    /// <summary>
    /// Allows better communication between launching Component and Receiving activity for results
    /// </summary>
    public class StartIntentRequest
    {
        public Intent Intent { get; private set; }
        public int RequestCode { get; private set; }

        public StartIntentRequest(Intent intent)
        {
            if (intent == null) throw new ArgumentNullException(nameof(intent));
            this.Intent = intent;
            // The upper 16 bits of the Intent's hash code, kept non-negative. For example, a hash of
            // 0x12345678 gives 0x1234, which is 4660. Intents whose hashes share those bits get
            // the same code.
            this.RequestCode = (Intent.GetHashCode() >> 16) & 0xFFFF;
        }
    }
}

namespace ObvaVex.Mobile.Activities.Utils
{
    /// <summary>
    /// Implementation of StartIntentRequest to process the result when the Target Activity is completed in X amount of time.
    /// </summary>
    public class StartSyncIntentRequest : StartIntentRequest
    {
        /// <summary>
        /// Manual-reset and unsignaled at first. Once OnActivityResult sets it, every wait returns
        /// at once and it stays signaled.
        /// </summary>
        private readonly System.Threading.EventWaitHandle completed = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset);
        public System.Threading.EventWaitHandle Completed { get { return completed; } }
        /// <summary>
        /// Written by OnActivityResult only for Result.Ok; otherwise it stays null.
        /// </summary>
        public Intent ResultData { get; set; }


        public StartSyncIntentRequest(Intent intent) : base(intent)
        {

        }
    }
}
