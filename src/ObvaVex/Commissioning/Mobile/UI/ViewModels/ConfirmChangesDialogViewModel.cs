using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Components.Entities;
using ObvaVex.Components.Services;
using System.Collections.Generic;
using System.Threading;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
	/// <summary>
	/// Implements the ViewModel for Prompt Window Operations
	/// </summary>
	public class ConfirmChangesDialogViewModel : NotificableEntity
	{
        /// <summary>
        /// Title to display on the view.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// SubTitle 1 to display on the view.
        /// </summary>
        public string Subtitle1 { get; set; }

        /// <summary>
        /// SubTitle 2 to display on the view.
        /// </summary>
        public string Subtitle2 { get; set; }

        /// <summary>
        /// List of elements to display in the main section.
        /// </summary>
        public IEnumerable<string> Elements1 { get; set; }

        /// <summary>
        /// List of elements to display in the elements section.
        /// </summary>
        public IEnumerable<string> Elements2 { get; set; }

        /// <summary>
        /// Custom ManualResetEvent to indicate when the dialog should exit and the user has chosen 
        /// </summary>
        public ManualResetEvent ManualResetEvent { get; set; }

        /// <summary>
        /// Result indicating the button pressed on the dialog.
        /// </summary>
        public bool? Result { get; set; }

        /// <summary>
        /// Text displayed in the positive button.
        /// </summary>
        public string PositiveButtonText { get; set; }

		/// <summary>
        /// Illustrates if the positive button should be displayed with the info provided
        /// </summary>
        public bool IsPositiveButtonVisible => !string.IsNullOrWhiteSpace(PositiveButtonText);

        /// <summary>
        /// Text displayed in the negative button.
        /// </summary>
        public string NegativeButtonText { get; set; }

        /// <summary>
        /// Illustrates if the negative button should be displayed with the info provided
        /// </summary>
        public bool IsNegativeButtonVisible => !string.IsNullOrWhiteSpace(NegativeButtonText);

		/// <summary>
        /// Initializes a new instance of the ConfirmChangesDialogViewModel view model.
        /// </summary>
        public ConfirmChangesDialogViewModel(string title, string subtitle1, string subtitle2,
            IEnumerable<string> elements1, IEnumerable<string> elements2, DialogButton dialogButton,
            ManualResetEvent manualResetEvent)
		{
			Title = title ?? string.Empty;
			Subtitle1 = subtitle1 ?? string.Empty;
			Subtitle2 = subtitle2 ?? string.Empty;
			Elements1 = elements1 ?? new List<string>();
			Elements2 = elements2 ?? new List<string>();
			ManualResetEvent = manualResetEvent;
            SetButtonsText(dialogButton);
        }

        private void SetButtonsText(DialogButton buttons)
        {
            switch (buttons)
			{
                case DialogButton.OkCancel:
                    PositiveButtonText = RendarelStrings.Ok;
                    NegativeButtonText = RendarelStrings.Cancel;
                    break;
                case DialogButton.YesNo:
                case DialogButton.YesNoAll:
                case DialogButton.YesNoAllCancel:
				case DialogButton.YesNoCancel:
                    PositiveButtonText = RendarelStrings.Yes;
                    NegativeButtonText = RendarelStrings.No;
                    break;
                default:
                    PositiveButtonText = RendarelStrings.Ok;
                    break;
            }
        }
    }
}
