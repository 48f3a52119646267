// Part of the Android host stand-in: Android.Webkit types that the Android part uses; no system web view is installed here.
namespace Android.Webkit
{
    public class WebView : Java.Lang.Object
    {
        public WebView(Android.Content.Context context)
        {
        }

        /// <summary>
        /// The installed web view package: none
        /// </summary>
        public static Android.Content.PM.PackageInfo CurrentWebViewPackage => null;
    }
}
