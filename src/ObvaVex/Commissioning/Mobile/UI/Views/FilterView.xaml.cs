/*
 * Categories page of the FilterViewModel.
 */
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class FilterView : InitContentPage
    {
        public FilterView()
        {
            InitializeComponent();
        }
    }
}
