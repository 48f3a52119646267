// Part of the Android host stand-in: Plugin.CurrentActivity (not served by NuGet here), the members the Android part calls.
using Android.App;
using Android.Content;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        /// <summary>
        /// The activity on screen: the one last set up with Init
        /// </summary>
        public Activity Activity { get; set; }

        public Context AppContext => Application.Context;

        public void Init(Activity activity, Bundle bundle)
        {
            Activity = activity;
        }
    }
}
