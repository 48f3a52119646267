// Part of the Android host stand-in: Android.Content, .Content.PM and .Content.Res types that the Android part uses.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.App.Job;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;

namespace Android.Content
{
    /// <summary>
    /// The app's context: one app on this machine, its files under AndroidHost.DataDirectory
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string JobSchedulerService = "jobscheduler";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string WifiService = "wifi";
        public const string VibratorService = "vibrator";

        private static readonly ConcurrentDictionary<string, Java.Lang.Object> services = new ConcurrentDictionary<string, Java.Lang.Object>();
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new List<(BroadcastReceiver, IntentFilter)>();
        private static readonly PackageManager packageManager = new PackageManager();
        private static readonly ContentResolver contentResolver = new ContentResolver();
        private static readonly Resources resources = new Resources();
        private static readonly AssetManager assets = new AssetManager();

        public Context ApplicationContext => Application.Context;

        public Context BaseContext => Application.Context;

        public string PackageName => AndroidHost.PackageName;

        public PackageManager PackageManager => packageManager;

        public ApplicationInfo ApplicationInfo { get; } = new ApplicationInfo();

        public ContentResolver ContentResolver => contentResolver;

        public Resources Resources => resources;

        public AssetManager Assets => assets;

        public Java.Lang.Object GetSystemService(string name) => services.GetOrAdd(name, CreateService);

        private static Java.Lang.Object CreateService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return new ConnectivityManager();
                case JobSchedulerService: return new JobScheduler();
                case NotificationService: return new NotificationManager();
                case PowerService: return new PowerManager();
                case WifiService: return new WifiManager();
                case VibratorService: return new Vibrator();
                default: return null;
            }
        }

        /// <summary>
        /// The app's files folder (created), or its sub-folder for a type
        /// </summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            string dir = Path.Combine(AndroidHost.DataDirectory, "files", type ?? string.Empty);
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }

        /// <summary>
        /// A bitmap drawable read from AndroidHost.ResourcesDirectory (drawable*/name.png etc.), null when there is none
        /// </summary>
        public Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            string name = Resources.GetResourceEntryName(id);
            string file = name == null || !Directory.Exists(AndroidHost.ResourcesDirectory) ? null : Directory
                .EnumerateFiles(AndroidHost.ResourcesDirectory, name + ".*", SearchOption.AllDirectories)
                .FirstOrDefault(f => Path.GetFileName(Path.GetDirectoryName(f)).StartsWith("drawable") && Path.GetExtension(f) != ".xml");
            return file == null ? null : new Android.Graphics.Drawables.BitmapDrawable(new Android.Graphics.Bitmap(File.ReadAllBytes(file)));
        }

        public void StartActivity(Intent intent)
        {
            AndroidHost.ActivityStarter?.Invoke(this, intent);
        }

        /// <summary>
        /// Creates the service in this process and hands its binder to the connection on the main thread
        /// </summary>
        public bool BindService(Intent service, IServiceConnection conn, Bind flags)
        {
            Type type = service.Component?.Class.Type;
            if (type == null || !typeof(Service).IsAssignableFrom(type))
                return false;

            IBinder binder = ((Service)Activator.CreateInstance(type)).OnBind(service);
            AndroidHost.Post(() => conn.OnServiceConnected(service.Component, binder));
            return true;
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers)
                receivers.Add((receiver, filter));
            return null;
        }

        /// <summary>
        /// Delivers the intent to each registered receiver whose filter has its action
        /// </summary>
        public void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (receivers)
                targets = receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
            foreach (BroadcastReceiver receiver in targets)
                receiver.OnReceive(this, intent);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearTop = 0x4000000,
        NewTask = 0x10000000
    }

    [Flags]
    public enum Bind
    {
        AutoCreate = 0x1
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionOpenDocumentTree = "android.intent.action.OPEN_DOCUMENT_TREE";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraBcc = "android.intent.extra.BCC";
        public const string ExtraCc = "android.intent.extra.CC";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, System.Type type)
        {
            Component = new ComponentName(packageContext, Java.Lang.Class.FromType(type));
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; private set; }

        public string DataString => Data?.ToString();

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public ComponentName Component { get; private set; }

        public Bundle Extras { get; } = new Bundle();

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            Data = null;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, string[] value) => Put(name, value);

        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public Intent PutExtra(string name, Java.Lang.ICharSequence value) => Put(name, value);

        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) => Put(name, value);

        public string GetStringExtra(string name) => Extras.GetString(name);

        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).Put(ExtraIntent, target).Put(ExtraTitle, title);

        private Intent Put(string name, object value)
        {
            Extras.Put(name, value);
            return this;
        }

        public override string ToString()
        {
            IEnumerable<string> extras = Extras.KeySet().Select(k => k + "=" + Describe(Extras.Get(k)));
            return string.Join(" ", new[] { Action, DataString, Type, Component?.ClassName }.Concat(extras).Where(s => !string.IsNullOrEmpty(s)));
        }

        private static string Describe(object value) => value is System.Collections.IEnumerable list && !(value is string) ? "[" + string.Join(",", list.Cast<object>()) + "]" : value?.ToString();
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly string action;

        public IntentFilter(string action)
        {
            this.action = action;
        }

        public bool HasAction(string action) => this.action == action;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context pkg, Java.Lang.Class cls)
        {
            PackageName = pkg.PackageName;
            Class = cls;
        }

        public string PackageName { get; }

        public string ClassName => Class.Name;

        /// <summary>
        /// The class named, with its .NET type
        /// </summary>
        public Java.Lang.Class Class { get; }
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);

        void OnServiceDisconnected(ComponentName name);
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Content here is files: file: URIs and the app's FileProvider URIs
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
        private static readonly Dictionary<string, string> mimeTypes = new Dictionary<string, string>
        {
            [".pdf"] = "application/pdf", [".zip"] = "application/zip", [".json"] = "application/json", [".xml"] = "text/xml",
            [".txt"] = "text/plain", [".csv"] = "text/csv", [".htm"] = "text/html", [".html"] = "text/html",
            [".png"] = "image/png", [".jpg"] = "image/jpeg", [".xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
        };

        public string GetType(Android.Net.Uri url)
        {
            string path = LocalPath(url);
            if (path == null || !File.Exists(path))
                return null;
            return mimeTypes.TryGetValue(Path.GetExtension(path).ToLowerInvariant(), out string type) ? type : "application/octet-stream";
        }

        /// <summary>
        /// One row for a local file: its name, size and path
        /// </summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            string path = LocalPath(uri);
            if (path == null || !File.Exists(path))
                return null;
            var cursor = new MatrixCursor(new[] { Provider.OpenableColumns.DisplayName, Provider.OpenableColumns.Size, "_data" });
            cursor.AddRow(new object[] { Path.GetFileName(path), new FileInfo(path).Length, path });
            return cursor;
        }

        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            string path = LocalPath(uri);
            return path == null ? null : File.OpenRead(path);
        }

        internal static string LocalPath(Android.Net.Uri uri)
        {
            if (uri?.Scheme == "file")
                return uri.Path;
            if (uri?.Scheme == "content" && uri.Authority == AndroidHost.PackageName + ".provider" && uri.Path.StartsWith("/root/"))
                return uri.Path.Substring("/root".Length);
            return null;
        }
    }

    public static class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) => Android.Net.Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id);
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2
    }

    /// <summary>
    /// The manifest's application element: it names no icon here
    /// </summary>
    public class ApplicationInfo : Java.Lang.Object
    {
        public int Icon { get; internal set; }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }

        public string VersionName { get; internal set; }

        public int VersionCode { get; internal set; }

        public long LongVersionCode => VersionCode;
    }

    /// <summary>
    /// Knows the one app installed here
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, int flags) => new PackageInfo
        {
            PackageName = packageName,
            VersionName = AndroidHost.VersionName,
            VersionCode = AndroidHost.VersionCode
        };
    }
}

namespace Android.Content.Res
{
    public class ColorStateList : Java.Lang.Object
    {
        private readonly int[] colors;

        public ColorStateList(int[][] states, int[] colors)
        {
            this.colors = colors;
        }

        public int DefaultColor => colors.Length > 0 ? colors[colors.Length - 1] : 0;
    }

    public class AssetManager : Java.Lang.Object
    {
    }

    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        /// <summary>
        /// The id from the app's generated Resource class (Resource.Drawable etc.), 0 when there is none
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            string nested = char.ToUpperInvariant(defType[0]) + defType.Substring(1);
            FieldInfo field = ResourceFields().FirstOrDefault(f => f.Name == name && f.DeclaringType.Name == nested);
            return field == null ? 0 : (int)field.GetValue(null);
        }

        public string GetResourceEntryName(int resid) => ResourceFields().FirstOrDefault(f => (int)f.GetValue(null) == resid)?.Name;

        private static IEnumerable<FieldInfo> ResourceFields() => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a != typeof(Resources).Assembly)
            .SelectMany(ExportedTypes)
            .Where(t => t.DeclaringType?.Name == "Resource")
            .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
            .Where(f => f.FieldType == typeof(int));

        private static Type[] ExportedTypes(Assembly assembly)
        {
            try
            {
                return assembly.IsDynamic ? Type.EmptyTypes : assembly.GetExportedTypes();
            }
            catch (Exception)
            {
                return Type.EmptyTypes;
            }
        }
    }
}
