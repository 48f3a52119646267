/*
 * Disclaimer page: the app shows it directly as its main page, bound to the DisclaimerViewModel.
 */
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class DisclaimerView : InitContentPage
    {
        public DisclaimerView()
        {
            InitializeComponent();
        }
    }
}
