/*
 * Posts a local notification that opens the main activity when tapped and can tell it which page
 * to show. The instance method uses the current activity as context, while the static NativeNotify
 * also takes a service context, as the background update job does.
 */
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using System.Collections.Generic;
using System.Diagnostics;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using ObvaVex.Commissioning.Mobile.Droid.Helpers;
using Plugin.CurrentActivity;
using ObvaVex.Utils;


namespace ObvaVex.Commissioning.Mobile.Droid
{
    public class DroidNotificationService : INotificationService
    {
        #region Methods
        public void Notify(string title, int id, Dictionary<string, string> args)
        {
            NativeNotify(CrossCurrentActivity.Current.Activity, title, id, args);
        }
        #endregion


        #region Native Methods
        public static void NativeNotify(Context context, string title, int id, Dictionary<string, string> args)
        {
            var intent = new Intent(context, typeof(BaseMainActivity));
            // With a landing page key, the intent gets the show-page action and the page name as
            // an extra; without one, the tap just opens the main activity.
            if (args.ContainsKey("NotificationLandingPageKey"))
            {
                intent.SetAction("ShowPageAction");
                intent.PutExtra("com.pribero.rootpage", args["NotificationLandingPageKey"]);
            }

            // The id is also the request code, and UpdateCurrent puts the new extras on an
            // existing pending intent with the same id.
            var pendingIntent = PendingIntent.GetActivity(context, id, intent, PendingIntentFlags.UpdateCurrent);
            var notificationManager = context.GetSystemService(Context.NotificationService) as NotificationManager;

            Notification.Builder builder;
            // Android O and later require a channel; one is created per notification id, named by
            // the id string, and creating an existing channel again changes nothing.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                if (notificationManager != null)
                    notificationManager.CreateNotificationChannel(NotificationHelper.CreateNotificationChannel(id.ToString()));
                builder = new Notification.Builder(context, id.ToString());
            }
            else
            {
                builder = new Notification.Builder(context);
            }

            // AutoCancel removes the notification once it is tapped.
            Notification notification = builder               
                .SetContentIntent(pendingIntent)
                .SetSmallIcon(17301634)
                .SetContentTitle(title)
                .SetAutoCancel(true)
                .Build();

            // Posting with an id already in use replaces that notification.
            if (notificationManager != null)
                notificationManager.Notify(id, notification);
        }
        #endregion
    }
}
