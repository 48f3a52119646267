/*
 * Unit data page of the LogManagementViewModel.
 */
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class LogManagementView : InitContentPage
    {
        public LogManagementView()
        {
            InitializeComponent();
        }
    }
}
