/*
 * Connection page: offers the ways to connect of the ConnectionViewModel.
 */
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class ConnectionView : InitContentPage
    {
        public ConnectionView()
        {
            InitializeComponent();
        }
    }
}
