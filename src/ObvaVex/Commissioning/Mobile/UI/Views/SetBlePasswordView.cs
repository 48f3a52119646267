/*
 * A view with no markup of its own: each time it appears, it hands the call to set the BLE
 * password on its view model to TaskUtils.DoAction, labelled "OnAppear".
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Mobile.Views.BaseClasses;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
	/// <summary>
	/// Specific <see cref="NavigableView"/>
	/// </summary>
	public class SetBlePasswordView : FakeNavigableView<SetBlePasswordViewModel>
	{
		/// <inheritdoc/>
		protected override void OnAppear()
		{
			TaskUtils.DoAction(() =>
			{
				ViewModel.SetBlePassword();
			}, "OnAppear");
		}
	}
}
