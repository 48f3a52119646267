/*
 * Password page of the PasswordManagerViewModel.
 */
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class PasswordManagerView : InitContentPage
    {
        public PasswordManagerView()
        {
            InitializeComponent();
        }
    }
}
