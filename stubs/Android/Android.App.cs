// Part of the Android host stand-in: Android.App types that the Android part uses, and AndroidHost, the hook to the phone stand-in.
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Host;

namespace Android.App
{
    /// <summary>
    /// What Android would do outside the app, handed to the phone stand-in: it sets these at start.
    /// Left unset, intents and dialogs are printed and results come back canceled.
    /// </summary>
    public static class AndroidHost
    {
        private static string dataDirectory;

        /// <summary>
        /// The app's package name; by default the entry assembly's name
        /// </summary>
        public static string PackageName { get; set; } = Assembly.GetEntryAssembly()?.GetName().Name ?? "app";

        public static string VersionName { get; set; } = Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0.0";

        public static int VersionCode { get; set; } = 1;

        /// <summary>
        /// The app's own data folder (GetExternalFilesDir is its "files" sub-folder)
        /// </summary>
        public static string DataDirectory
        {
            get => dataDirectory ?? Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), PackageName);
            set => dataDirectory = value;
        }

        /// <summary>
        /// The app's Resources folder (drawables are read from it)
        /// </summary>
        public static string ResourcesDirectory { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Starts an activity for an intent (StartActivity, PendingIntent.Send)
        /// </summary>
        public static Action<Context, Intent> ActivityStarter { get; set; } = (context, intent) => Console.WriteLine($"[intent] {intent}");

        /// <summary>
        /// Starts an activity for a result; the answer comes back through Activity.PerformActivityResult
        /// </summary>
        public static Action<Activity, Intent, int> ActivityForResultStarter { get; set; } = (activity, intent, requestCode) =>
        {
            Console.WriteLine($"[intent] {intent}");
            activity.PerformActivityResult(requestCode, Result.Canceled, null);
        };

        /// <summary>
        /// Shows a dialog; the user's answer comes back through Dialog.PerformClick
        /// </summary>
        public static Action<Dialog> DialogShower { get; set; } = dialog => Console.WriteLine($"[dialog] {dialog.Title}");

        /// <summary>
        /// Called when an activity finishes (Finish, FinishAndRemoveTask, FinishAffinity)
        /// </summary>
        public static Action<Activity> ActivityFinisher { get; set; } = activity => Console.WriteLine($"[finish] {activity.GetType().Name}");

        /// <summary>
        /// Called for a posted notification, after it is printed
        /// </summary>
        public static Action<int, Notification> NotificationPosted { get; set; }

        /// <summary>
        /// Kills a process: this one ends the program
        /// </summary>
        public static Action<int> ProcessKiller { get; set; } = pid =>
        {
            if (pid == System.Environment.ProcessId)
                System.Environment.Exit(0);
        };

        /// <summary>
        /// Runs an action later on the main thread (on a pool thread before Forms is set up)
        /// </summary>
        public static void Post(Action action)
        {
            if (FormsHost.IsInitialized)
                Device.BeginInvokeOnMainThread(action);
            else
                Task.Run(action);
        }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }

    public enum StartCommandResult
    {
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class UsesFeatureAttribute : Attribute
    {
        public UsesFeatureAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool Required { get; set; }
    }

    /// <summary>
    /// The application: its context is the app context every part of the app shares
    /// </summary>
    public class Application : Context
    {
        private static readonly Application app = new Application();

        public static Context Context => app;
    }

    /// <summary>
    /// An activity: the phone stand-in creates it, sets Intent and calls the Perform* members as Android would
    /// </summary>
    public class Activity : Context
    {
        private Android.Views.Window window;

        public Intent Intent { get; set; }

        public Android.Views.Window Window => window ?? (window = new Android.Views.Window(this));

        public ScreenOrientation RequestedOrientation { get; set; }

        public bool IsFinishing { get; private set; }

        public Android.Views.View FindViewById(int id) => Window.FindViewById(id);

        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        /// <summary>
        /// The activity comes to the front (after its creation, or when the one above it finishes)
        /// </summary>
        public void PerformResume()
        {
            OnResume();
        }

        /// <summary>
        /// The activity leaves the front (another one starts above it, or it finishes)
        /// </summary>
        public void PerformPause()
        {
            OnPause();
        }

        public void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }

        public void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }

        public void PerformDestroy()
        {
            OnDestroy();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            AndroidHost.ActivityForResultStarter?.Invoke(this, intent, requestCode);
        }

        public void Finish()
        {
            IsFinishing = true;
            AndroidHost.ActivityFinisher?.Invoke(this);
        }

        public void FinishAndRemoveTask()
        {
            Finish();
        }

        public void FinishAffinity()
        {
            Finish();
        }
    }

    public abstract class Service : Context
    {
        public abstract IBinder OnBind(Intent intent);

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public void StartForeground(int id, Notification notification)
        {
            ((NotificationManager)GetSystemService(NotificationService)).Notify(id, notification);
        }

        public void StopForeground(bool removeNotification)
        {
        }
    }

    public enum NotificationImportance
    {
        Default = 3
    }

    public enum NotificationVisibility
    {
        Public = 1
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x8000000
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; }

        public int LightColor { get; set; }

        public NotificationVisibility LockscreenVisibility { get; set; }
    }

    public class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Context context, Intent intent)
        {
            Context = context;
            Intent = intent;
        }

        public Context Context { get; }

        public Intent Intent { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);

        /// <summary>
        /// Starts the activity (the user tapped the notification)
        /// </summary>
        public void Send()
        {
            Context.StartActivity(Intent);
        }
    }

    public class Notification : Java.Lang.Object
    {
        public string ContentTitle { get; private set; }

        public string ContentText { get; private set; }

        public PendingIntent ContentIntent { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetLargeIcon(Android.Graphics.Drawables.Icon icon) => this;

            public Builder SetContentTitle(string title)
            {
                notification.ContentTitle = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.ContentText = text;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel) => this;

            public Notification Build() => notification;
        }
    }

    /// <summary>
    /// Notifications are printed, then handed to AndroidHost.NotificationPosted
    /// </summary>
    public class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }

        public void Notify(int id, Notification notification)
        {
            Console.WriteLine($"[notification] {notification.ContentTitle}{(notification.ContentText == null ? "" : ": " + notification.ContentText)}");
            AndroidHost.NotificationPosted?.Invoke(id, notification);
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    /// <summary>
    /// A dialog: Show hands it to AndroidHost.DialogShower; the phone answers with PerformClick
    /// </summary>
    public class Dialog : Java.Lang.Object
    {
        public string Title { get; protected set; }

        public bool IsShowing { get; private set; }

        public event EventHandler DismissEvent;

        public void Show()
        {
            IsShowing = true;
            AndroidHost.DialogShower?.Invoke(this);
        }

        public void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The user pressed the positive (OK) or negative (Cancel) button: the dialog answers and closes
        /// </summary>
        public void PerformClick(bool positive)
        {
            OnClick(positive);
            Dismiss();
        }

        protected virtual void OnClick(bool positive)
        {
        }
    }

    public class AlertDialog : Dialog
    {
        private string positiveText;
        private string negativeText;
        private EventHandler<DialogClickEventArgs> positiveHandler;
        private EventHandler<DialogClickEventArgs> negativeHandler;

        public Android.Views.View View { get; private set; }

        public string PositiveText => positiveText;

        public string NegativeText => negativeText;

        protected override void OnClick(bool positive)
        {
            (positive ? positiveHandler : negativeHandler)?.Invoke(this, new DialogClickEventArgs(positive ? -1 : -2));
        }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetView(Android.Views.View view)
            {
                dialog.View = view;
                return this;
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.positiveText = text;
                dialog.positiveHandler = handler;
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.negativeText = text;
                dialog.negativeHandler = handler;
                return this;
            }

            public AlertDialog Create() => dialog;
        }
    }

    public class DatePickerDialog : Dialog
    {
        private readonly IOnDateSetListener listener;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth)
        {
            this.listener = listener;
            DatePicker = new Android.Widget.DatePicker(context);
            UpdateDate(year, month, dayOfMonth);
        }

        public Android.Widget.DatePicker DatePicker { get; }

        public int Year { get; private set; }

        /// <summary>
        /// 0-based, as in Android
        /// </summary>
        public int Month { get; private set; }

        public int DayOfMonth { get; private set; }

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
            Title = new DateTime(year, month + 1, dayOfMonth).ToString("d");
        }

        protected override void OnClick(bool positive)
        {
            if (positive)
                listener?.OnDateSet(DatePicker, Year, Month, DayOfMonth);
        }

        public interface IOnDateSetListener
        {
            void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    public class TimePickerDialog : Dialog
    {
        private readonly IOnTimeSetListener listener;

        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView)
        {
            this.listener = listener;
            UpdateTime(hourOfDay, minute);
        }

        public int HourOfDay { get; private set; }

        public int Minute { get; private set; }

        public void UpdateTime(int hourOfDay, int minute)
        {
            HourOfDay = hourOfDay;
            Minute = minute;
            Title = $"{hourOfDay:00}:{minute:00}";
        }

        protected override void OnClick(bool positive)
        {
            if (positive)
                listener?.OnTimeSet(null, HourOfDay, Minute);
        }

        public interface IOnTimeSetListener
        {
            void OnTimeSet(Android.Widget.TimePicker view, int hourOfDay, int minute);
        }
    }
}
