using Android.App;
using Android.Content;
namespace ObvaVex.Mobile.Contracts {

    /// <summary>
    /// Contract to implement in an activity that allows the user to start activities and get results.
    /// </summary>
    public interface IIntentsLauncher {
        /// <summary>
        /// Starts an intent to an activity and waits for the result
        /// </summary>
        /// <param name="intent">The intent to be sent to the target Activity</param>
        Intent StartActivityWaitForResult(Intent intent);

        /// <summary>
        /// Starts an intent to an activity and adds an action on completed to be fired when result is thrown
        /// </summary>
        /// <param name="intent">The intent to be sent to the target Activity</param>
        /// <param name="actionOnCompleted">The action to be performed when the target Activity completes</param>
        void StartAsyncActivity(Intent intent, System.Action<Result, Intent> actionOnCompleted);
    }
}
