// Stand-in for Rg.Plugins.Popup.Popup: the platform set-up, which has nothing to set up here.
namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Called by the Android activity with itself and its saved state
        /// </summary>
        public static void Init(object context, object bundle)
        {
        }
    }
}
