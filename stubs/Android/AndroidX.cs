// Part of the Android host stand-in: the AndroidX types that the Android part uses.
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>
    /// Shares a file as content://authority/root/absolute-path; the ContentResolver maps it back
    /// </summary>
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            string path = Path.GetFullPath(file.AbsolutePath);
            return Android.Net.Uri.Parse(new System.UriBuilder("content", authority) { Path = "/root" + path }.Uri.AbsoluteUri);
        }
    }
}

namespace AndroidX.Core.Content.PM
{
    public static class PackageInfoCompat
    {
        public static long GetLongVersionCode(PackageInfo info) => info.LongVersionCode;
    }
}
