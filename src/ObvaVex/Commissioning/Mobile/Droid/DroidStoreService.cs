using Android.Content;
using Android.Net;
using ObvaVex.Commissioning.Contracts;
using Plugin.CurrentActivity;
using System;

namespace ObvaVex.Commissioning.Mobile.Droid
{
    public class DroidStoreService : IStoreService
    {
        public void NavigateToStore()
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + CrossCurrentActivity.Current.Activity.PackageName));
            try
            {
                CrossCurrentActivity.Current.Activity.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
            }
        }
    }
}
