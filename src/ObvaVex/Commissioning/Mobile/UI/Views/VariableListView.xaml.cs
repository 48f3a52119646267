/*
 * Parameter list page of the VariableListViewModel.
 */
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class VariableListView : InitContentPage
    {
        public VariableListView()
        {
            InitializeComponent();
        }
    }
}
