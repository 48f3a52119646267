/*
 * Reads the installed package's version name and build number from the Android package manager,
 * using the application context.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.Content.PM;

namespace ObvaVex.Commissioning.Mobile.Droid
{
    class DroidAppVersion
    {
        public static string GetVersion()
        {
            var ctx = Application.Context;
            return ctx.PackageManager.GetPackageInfo(ctx.PackageName, 0).VersionName;
        }

        public static long GetBuild()
        {
            var ctx = Application.Context;
            var build = ctx.PackageManager.GetPackageInfo(ctx.PackageName, 0);
            // From Android P on, the long version code is read through the compat helper; older
            // releases only have the int VersionCode, which is widened to long.
            return Build.VERSION.SdkInt >= BuildVersionCodes.P
                               ? PackageInfoCompat.GetLongVersionCode(build)
                               : build.VersionCode;
        }
    }
}
