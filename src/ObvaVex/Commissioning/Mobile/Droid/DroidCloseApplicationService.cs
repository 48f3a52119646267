/*
 * Closes the app by finishing the current activity, as tracked by the current-activity plugin, and
 * every activity below it with the same task affinity.
 */
using Android.App;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using Plugin.CurrentActivity;


namespace ObvaVex.Commissioning.Mobile.Droid
{
    public class DroidCloseApplicationService : ICloseApplication
    {
        public void CloseApplication()
        {
            CrossCurrentActivity.Current.Activity.FinishAffinity();
        }
    }
}
