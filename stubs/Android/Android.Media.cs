// Part of the Android host stand-in: Android.Media types that the Android part uses; tones are printed.
using System;

namespace Android.Media
{
    public enum Stream
    {
        Notification = 5
    }

    public enum Tone
    {
        SupError = 20,
        PropBeep = 24,
        PropAck = 25,
        PropNack = 26,
        CdmaAlertCallGuard = 93
    }

    public class ToneGenerator : Java.Lang.Object
    {
        public ToneGenerator(Stream streamType, int volume)
        {
        }

        public bool StartTone(Tone toneType, int durationMs)
        {
            Console.WriteLine($"[tone] {toneType} {durationMs} ms");
            return true;
        }

        public void StopTone()
        {
        }
    }

    /// <summary>
    /// No media index runs here: scanning is a no-op
    /// </summary>
    public class MediaScannerConnection : Java.Lang.Object
    {
        public static void ScanFile(Android.Content.Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
        {
        }

        public interface IOnScanCompletedListener
        {
            void OnScanCompleted(string path, Android.Net.Uri uri);
        }
    }
}
