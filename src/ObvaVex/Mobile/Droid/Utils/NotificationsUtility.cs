/*
 * Gives user feedback by playing tones on the notification stream at volume 100 and by driving the
 * device vibrator.
 */
using ObvaVex.Mobile.Services;
using ObvaVex.Mobile.Services.Contracts;
using System;

using Android;
using Android.Media;
using Android.OS;

namespace ObvaVex.Mobile.Utils
{
    public class NotificationsUtility : INotificationsUtility
    {
        protected ToneGenerator toneG;
        protected Vibrator vibrator;

        public NotificationsUtility()
        {
            toneG = new ToneGenerator(Stream.Notification, 100);
            vibrator = (Vibrator)(Android.App.Application.Context.GetSystemService("vibrator"));
        }


        /// <summary>
        /// Each beep stops any tone that is playing before it starts its own.
        /// </summary>
        public void PerformPositiveBeep()
        {
            this.StopBeep();
            toneG.StartTone(Tone.CdmaAlertCallGuard, 125); 
        }

        public void PerformNegativeBeep()
        {
            this.StopBeep();
            toneG.StartTone(Tone.SupError, 330);
        }

        /// <summary>
        /// Accepts a Tone enum name like those from GetTones. An unparsable name does nothing and
        /// leaves any current tone playing.
        /// </summary>
        public void PerformBeep(string tone)
        {
            if (Enum.TryParse(tone, out Tone t))
            {
                this.StopBeep();
                toneG.StartTone(t, 125);
            }
        }

        public string[] GetTones()
        {
            return Enum.GetNames(typeof(Tone));
        }

        public void StopBeep()
        {
            toneG.StopTone();
        }

        public void Vibrate(int milliseconds)
        {
            // From API level 26 on, we have to provide a VibrationEffect.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // -1 is VibrationEffect's default amplitude.
                vibrator.Vibrate(VibrationEffect.CreateOneShot(milliseconds, -1));
            }
            else
            {
                // We are on an older device, simply call vibrate.
                vibrator.Vibrate(milliseconds);
            }
        }
    }
}
