/*
 * Creates Android notification channels with default importance that are visible in full on the
 * lock screen.
 */
using Android.App;

namespace ObvaVex.Commissioning.Mobile.Droid.Helpers
{
    public class NotificationHelper
    {
        #region Public Methods

        /// <summary>
        /// The single-argument form uses the channel id as its visible name as well.
        /// </summary>
        public static NotificationChannel CreateNotificationChannel(string channelId)
        {
            return CreateNotificationChannel(channelId, channelId);
        }

        public static NotificationChannel CreateNotificationChannel(string channelId, string channelName)
        {
            // The NotificationChannel constructor needs API 26, so callers on older versions must
            // not reach it.
            return new NotificationChannel(channelId, channelName, NotificationImportance.Default)
            {
                LightColor = 17170459,
                LockscreenVisibility = NotificationVisibility.Public
            };
        }
        #endregion
    }
}
