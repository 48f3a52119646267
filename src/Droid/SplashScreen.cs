// The brand's launcher activity: the Android part's splash screen, then MainActivity.
using Android.Content;

namespace ObvaVex.Commissioning.Mobile.Droid
{
    public class SplashScreen : SplashScreenBase
    {
        protected override void StartCustomActivity()
        {
            StartActivity(new Intent(this, typeof(MainActivity)));
        }
    }
}
