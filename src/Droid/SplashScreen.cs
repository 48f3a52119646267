// The brand's launcher activity: 006's splash screen, then MainActivity.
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
