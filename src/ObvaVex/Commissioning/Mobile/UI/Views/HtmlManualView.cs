/*
 * Web content view that turns on user zooming as soon as it is constructed.
 */
using ObvaVex.Mobile.UI.Services;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public class HtmlManualView : WebContentView
    {
        public HtmlManualView()
        {
            AllowZoom = true;
        }
    }
}
