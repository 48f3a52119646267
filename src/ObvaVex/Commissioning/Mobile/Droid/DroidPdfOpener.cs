/*
 * Opens a PDF file in an external viewer by exposing it through the app's FileProvider and
 * granting read access to it. If no installed app can view PDFs, a toast says so.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.Content;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using Plugin.CurrentActivity;
using Plugin.Permissions.Abstractions;
using System;
using File = Java.IO.File;

namespace ObvaVex.Commissioning.Mobile.Droid
{
    public class DroidPdfOpener : IPdfOpener
    {
        public void OpenPDF(string filePath)
        {
            var fileRef = new File(filePath);
            // An exception from mapping the path reaches the caller; only a missing viewer is
            // handled below.
            var uri = FileProvider.GetUriForFile(CrossCurrentActivity.Current.Activity, (CrossCurrentActivity.Current.Activity).ApplicationContext.PackageName + ".provider", fileRef);

            Intent intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, "application/pdf");
            // ClearTop clears activities above an existing instance of the target;
            // GrantReadUriPermission lets the viewer read the provider URI.
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.GrantReadUriPermission);
            try
            {
                CrossCurrentActivity.Current.Activity.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                Android.Widget.Toast.MakeText(CrossCurrentActivity.Current.Activity, String.Format(ApplicaStrings.NoApplicationsAvailableForTYPE, ".pdf"), Android.Widget.ToastLength.Long).Show();
            }
        }
    }
}
