/*
 * Page whose whole layout comes from its XAML, loaded by the constructor.
 */
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
	public partial class WelsaliaView : InitContentPage
    {
		public WelsaliaView()
		{
			InitializeComponent();
		}
	}
}
