/*
 * Configuration wizard page: the web content of the device's dynamic UI, with a toolbar item that applies the changes.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Mobile.UI.Services;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public class DynamicUIView : WebContentView
    {
        public DynamicUIView()
        {
            var applyChanges = new ToolbarItem { Text = ApplicaStrings.Changes };
            applyChanges.SetBinding(MenuItem.CommandProperty, nameof(DynamicUIViewModel.ApplyChanges));
            ToolbarItems.Add(applyChanges);
        }
    }
}
