using System;
using System.IO;
using Android.App;
using Android.Content;
using ObvaVex.Commissioning;
using ObvaVex.Commissioning.Mobile.Droid;
using ObvaVex.Commissioning.Mobile.UI.Views;
using ObvaVex.Components.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Host;
using Xunit;

namespace ObvaVex.Tests
{
    /// <summary>
    /// The Android part on the Android host stand-in (stubs/Android): the brand's main activity starts the app.
    /// </summary>
    [Collection("IoC")]
    public class DroidTests : IDisposable
    {
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "obvavex-droid-" + Guid.NewGuid().ToString("N"));

        public DroidTests()
        {
            AndroidHost.DataDirectory = dataFolder;
        }

        public void Dispose()
        {
            IoC.Reset();
            CommissioningConstants.ApplicationDataDir = null;
        }

        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !FormsHost.OnMainThread(condition); i++)
                System.Threading.Thread.Sleep(50);
            return FormsHost.OnMainThread(condition);
        }

        [Fact]
        public void MainActivityRegistersThePlatformServicesAndShowsTheLandingPage()
        {
            var activity = new MainActivity { Intent = new Intent() };
            activity.PerformCreate(null);

            Assert.IsType<DroidPlatformService>(IoC.Instance.Resolve<IPlatformService>());
            Assert.IsType<DroidDialogService>(IoC.Instance.Resolve<IDialogService>());
            Assert.StartsWith(dataFolder, CommissioningConstants.ApplicationDataDir);
            // The disclaimer until the EULA is accepted (the phone's settings keep it), then the connection page
            Assert.True(WaitFor(() => Xamarin.Forms.Application.Current.MainPage is DisclaimerView
                || ((Xamarin.Forms.Application.Current.MainPage as MasterDetailPage)?.Detail as NavigationPage)?.CurrentPage is ConnectionView));
        }
    }
}
