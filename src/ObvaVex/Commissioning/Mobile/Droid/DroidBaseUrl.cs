/*
 * Gives the base address of the app's bundled Android asset folder.
 */
using ObvaVex.Commissioning.Mobile.Services.Contracts;


namespace ObvaVex.Commissioning.Mobile.Droid
{
    public class DroidBaseUrl : IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
