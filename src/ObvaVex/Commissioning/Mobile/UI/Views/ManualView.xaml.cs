/*
 * Manual page of the ManualViewModel.
 */
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class ManualView : InitContentPage
    {
        public ManualView()
        {
            InitializeComponent();
        }
    }
}
