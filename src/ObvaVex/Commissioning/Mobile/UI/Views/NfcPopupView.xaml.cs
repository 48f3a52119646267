/*
 * NFC popup: the CustomPopupView frame (title, cancel) with the pending NFC request as its content, set in code
 * since the frame's XAML belongs to the abstract base.
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public class NfcPopupView : CustomPopupView
    {
        public NfcPopupView()
        {
            var request = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center
            };
            request.SetDynamicResource(Label.FontFamilyProperty, "Roboto");
            request.SetDynamicResource(Label.TextColorProperty, "LabelColor2");
            request.SetBinding(Label.TextProperty, nameof(NfcPopupViewModel.NfcRequest));
            PopupContent.Content = request;
        }
    }
}
