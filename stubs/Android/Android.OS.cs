// Part of the Android host stand-in: Android.OS types that the Android part uses, with this machine's values.
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Host;

namespace Android.OS
{
    /// <summary>
    /// Saved state and intent extras: named values
    /// </summary>
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => values.Keys;

        public object Get(string key) => values.TryGetValue(key, out object value) ? value : null;

        public string GetString(string key) => Get(key) as string;

        internal void Put(string key, object value)
        {
            values[key] = value;
        }
    }

    public enum BuildVersionCodes
    {
        O = 26,
        P = 28,
        Tiramisu = 33
    }

    /// <summary>
    /// The device: this machine
    /// </summary>
    public static class Build
    {
        public static string Product => "host";

        public static string Model => System.Environment.MachineName;

        public static string Id => System.Environment.OSVersion.VersionString;

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;

            public static string Release => "13";
        }
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            Android.App.AndroidHost.ProcessKiller?.Invoke(pid);
        }
    }

    /// <summary>
    /// The main looper is the renderer stand-in's main thread
    /// </summary>
    public class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();

        public static Looper MyLooper() => !FormsHost.IsInitialized || !Device.IsInvokeRequired ? MainLooper : null;
    }

    public enum WakeLockFlags
    {
        Partial = 1
    }

    /// <summary>
    /// This machine does not sleep under the app: wake locks hold nothing
    /// </summary>
    public class PowerManager : Java.Lang.Object
    {
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

        public class WakeLock : Java.Lang.Object
        {
            public void Acquire()
            {
            }

            public void Release()
            {
            }
        }
    }

    public interface IBinder
    {
    }

    public interface IParcelable
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public class VibrationEffect : Java.Lang.Object
    {
        private VibrationEffect(long milliseconds)
        {
            Milliseconds = milliseconds;
        }

        internal long Milliseconds { get; }

        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new VibrationEffect(milliseconds);
    }

    /// <summary>
    /// Vibrations are printed
    /// </summary>
    public class Vibrator : Java.Lang.Object
    {
        public void Vibrate(VibrationEffect vibe)
        {
            Vibrate(vibe.Milliseconds);
        }

        public void Vibrate(long milliseconds)
        {
            Console.WriteLine($"[vibrate] {milliseconds} ms");
        }
    }

    public static class Environment
    {
        /// <summary>
        /// The shared storage's root: the user's home folder
        /// </summary>
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile));
    }
}
