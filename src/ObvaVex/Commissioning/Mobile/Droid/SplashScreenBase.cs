/*
 * Base splash activity: subclasses set their layout, and after a 500 ms pause the next activity is
 * started.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using System;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;


namespace ObvaVex.Commissioning.Mobile.Droid
{
    public class SplashScreenBase : AppCompatActivity
    {
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetCustomContentView();

            // OnCreate is async void, so it returns during the delay and the splash layout can be
            // drawn before StartCustomActivity runs.
            await Task.Delay(500);

            StartCustomActivity();
        }

        protected virtual void SetCustomContentView() { }
        protected virtual void StartCustomActivity() { }
    }
}
