using ObvaVex.Commissioning.Mobile.Services.Contracts;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Services
{
    /// <summary>
    /// The idiom of the device the app runs on, as Xamarin.Forms tells it
    /// </summary>
    public class DefaultIdiomService : IIdiomService
    {
        public string GetIdiom() => Device.Idiom.ToString();

        public ObvaVex.Commissioning.Mobile.Services.Contracts.TargetIdiom GetTargetIdiom()
        {
            switch (Device.Idiom)
            {
                case Xamarin.Forms.TargetIdiom.Phone: return ObvaVex.Commissioning.Mobile.Services.Contracts.TargetIdiom.Phone;
                case Xamarin.Forms.TargetIdiom.Tablet: return ObvaVex.Commissioning.Mobile.Services.Contracts.TargetIdiom.Tablet;
                case Xamarin.Forms.TargetIdiom.Desktop: return ObvaVex.Commissioning.Mobile.Services.Contracts.TargetIdiom.Desktop;
                case Xamarin.Forms.TargetIdiom.TV: return ObvaVex.Commissioning.Mobile.Services.Contracts.TargetIdiom.TV;
                case Xamarin.Forms.TargetIdiom.Watch: return ObvaVex.Commissioning.Mobile.Services.Contracts.TargetIdiom.Watch;
                default: return ObvaVex.Commissioning.Mobile.Services.Contracts.TargetIdiom.Unsupported;
            }
        }
    }
}
