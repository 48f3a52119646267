// Stand-in for Rg.Plugins.Popup.Services.PopupNavigation: the stack of the popups shown, always empty here.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<Page> PopupStack { get; } = new List<Page>();
    }
}
