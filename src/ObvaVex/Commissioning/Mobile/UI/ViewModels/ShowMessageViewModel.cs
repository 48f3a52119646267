/*
 * Backs a message dialog with buttons: the title and message come from DialogMessageSettings, and
 * the button texts are chosen once from its Buttons value. The DialogResult and ManualResetEvent
 * are only stored here.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Components.Entities;
using ObvaVex.Components.Services;
using System.Threading;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class ShowMessageViewModel : NotificableEntity
    {
        private DialogMessageSettings DialogSettings { get; }
        public ManualResetEvent ManualResetEvent { get; set; }
        public string Title => DialogSettings?.Title ?? string.Empty;
        public bool IsTitleVisible => !string.IsNullOrWhiteSpace(Title);

        public string Message => DialogSettings?.Message ?? string.Empty;
        public bool IsMessageVisible => !string.IsNullOrWhiteSpace(Message);
        public string PositiveButtonText { get; set; }
        public bool IsPositiveButtonVisible => !string.IsNullOrWhiteSpace(PositiveButtonText);
        public string NegativeButtonText { get; set; }
        public bool IsNegativeButtonVisible => !string.IsNullOrWhiteSpace(NegativeButtonText);

        public DialogResult Result { get; set; }

        public ShowMessageViewModel(DialogMessageSettings settings, ManualResetEvent manualResetEvent)
        {
            this.DialogSettings = settings;
            this.ManualResetEvent = manualResetEvent;
            // Button texts are set once here; later changes to settings.Buttons do not affect
            // them.
            SetButtonsText(settings.Buttons);
        }

        /// <summary>
        /// OkCancel gives Ok and Cancel; all three Yes/No variants give only Yes and No, so no
        /// third button text is set; any other value gives Ok alone, and the null negative text
        /// hides that button.
        /// </summary>
        void SetButtonsText(DialogButton buttons)
        {
            switch (buttons)
            {
                case DialogButton.OkCancel:
                    PositiveButtonText = ApplicaStrings.Ok;
                    NegativeButtonText = ApplicaStrings.Cancel;
                    break;
                case DialogButton.YesNo:
                case DialogButton.YesNoNeutral:
                case DialogButton.YesNoCancel:
                    PositiveButtonText = ApplicaStrings.Yes;
                    NegativeButtonText = ApplicaStrings.No;
                    break;
                default:
                    PositiveButtonText = ApplicaStrings.Ok;
                    break;
            }
        }
    }
}
