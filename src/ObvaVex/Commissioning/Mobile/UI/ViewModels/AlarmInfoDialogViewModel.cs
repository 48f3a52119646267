/*
 * Exposes an alarm model to a dialog view and turns blank or missing fields into fallbacks: empty
 * text, or "- - -" for the start and end times. The reset event is only stored here, for whoever
 * shows the dialog.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Components.Entities;
using System.Threading;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
	public class AlarmInfoDialogViewModel : NotificableEntity
	{
		public AlarmInfoModel AlarmInfo { get; }

		/// <summary>
		/// Prefers the alarm name, then the alarm code, and gives an empty string when both are
		/// blank or the model is null.
		/// </summary>
		public string Title => string.IsNullOrWhiteSpace(AlarmInfo?.AlarmName)
			? string.IsNullOrWhiteSpace(AlarmInfo?.AlarmCode)
				? string.Empty
				: AlarmInfo?.AlarmCode
			: AlarmInfo?.AlarmName;
		public string Description => AlarmInfo?.Description ?? string.Empty;
		public string DateTimeStartText => string.IsNullOrWhiteSpace(AlarmInfo?.DateTimeStartText) ? "- - -" : AlarmInfo?.DateTimeStartText;
		public string DateTimeEndText => string.IsNullOrWhiteSpace(AlarmInfo?.DateTimeEndText) ? "- - -" : AlarmInfo?.DateTimeEndText;
		/// <summary>
		/// True when the alarm is inactive or no model was given.
		/// </summary>
		public bool HideElement => !(AlarmInfo?.IsActive ?? false);
		public ManualResetEvent ManualResetEvent { get; }

		public bool IsPositiveButtonVisible => !string.IsNullOrWhiteSpace(PositiveButtonText);
		public string PositiveButtonText { get; set; } = RendarelStrings.Ok;

		public AlarmInfoDialogViewModel(AlarmInfoModel alarmInfo, ManualResetEvent manualResetEvent)
		{
			AlarmInfo = alarmInfo;
			ManualResetEvent = manualResetEvent;
		}
	}
}
