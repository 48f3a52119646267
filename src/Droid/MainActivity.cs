// The brand's main activity: Rendarel's constants and App on the Android part's BaseMainActivity.

namespace ObvaVex.Commissioning.Mobile.Droid
{
    public class MainActivity : BaseMainActivity
    {
        protected override void SetCustomApplicationConstants()
        {
            ApplicationConstants.AppName = "Rendarel";
            ApplicationConstants.ContentManagerDefaultUrl = "";
            ApplicationConstants.ContentManagerDefaultAutoFill = "";
            ApplicationConstants.NfcSupport = true;
            ApplicationConstants.BleSupport = true;
            ApplicationConstants.WifiSupport = true;
            ApplicationConstants.ParametersSupport = true;
            ApplicationConstants.AlarmsSupport = true;
            ApplicationConstants.DataSupport = true;
            ApplicationConstants.ConfigurationsSupport = true;
            ApplicationConstants.ShareSupport = true;
        }

        protected override ObvaVex.Commissioning.Mobile.UI.App GetCustomApplicationInstance()
        {
            return new Rendarel.UI.App();
        }
    }
}
