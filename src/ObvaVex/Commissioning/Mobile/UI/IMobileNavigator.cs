/*
 * Navigation calls whose modal flags default to false; GoBackAsync returns void, just as GoBack
 * does.
 */
using System;

namespace ObvaVex.Commissioning.Mobile.UI
{
    public interface IMobileNavigator
    {
        void NavigateTo(object view, Boolean showModal = false);
        void GoBack(Boolean hideModal = false);
        void GoBackAsync(Boolean hideModal = false);
    }
}
