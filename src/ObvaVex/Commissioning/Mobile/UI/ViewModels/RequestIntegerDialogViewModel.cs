/*
 * Backs an integer input dialog: it keeps the typed text, an error text and a nullable Result, and
 * passes the settings' Min, Max and Validate through for the view. Title and message follow the
 * same rule as the text input dialog, where a lone message becomes the title. The ManualResetEvent
 * is only stored here.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Components.Entities;
using ObvaVex.Components.Services;
using System;
using System.Threading;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class RequestIntegerDialogViewModel : NotificableEntity
    {
        private DialogInputIntegerSettings DialogSettings { get; }
        public ManualResetEvent ManualResetEvent { get; set; }
        public string Title => DialogSettings?.Title ?? DialogSettings?.Message ?? string.Empty;
        public bool IsTitleVisible => !string.IsNullOrWhiteSpace(Title);

        public string Message => !string.IsNullOrWhiteSpace(DialogSettings?.Title) ? DialogSettings?.Message ?? string.Empty : string.Empty;
        public bool IsMessageVisible => !string.IsNullOrWhiteSpace(Message);
        private string value;
        public string Value
        {
            // The entry is kept as a string; before any input, the settings' DefaultValue is shown
            // in its text form.
            get => value ?? DialogSettings.DefaultValue.ToString() ?? string.Empty;
            set { SetProperty(ref this.value, value); }
        }

        private string errorText;
        public string ErrorText
        {
            get => errorText ?? string.Empty;
            // Raises IsErrorVisible by hand because it is derived from ErrorText and would not
            // refresh otherwise.
            set { if (SetProperty(ref errorText, value)) OnPropertyChanged(nameof(IsErrorVisible)); }
        }

        public Func<string, string> Validate => DialogSettings.Validate;

        public bool IsErrorVisible => !string.IsNullOrWhiteSpace(ErrorText);

        /// <summary>
        /// Nullable, so having no value is distinct from a result of 0.
        /// </summary>
        public int? Result { get; set; }
        public int MinValue => DialogSettings.Min;

        public int MaxValue => DialogSettings.Max;
        public bool IsPositiveButtonVisible => !string.IsNullOrWhiteSpace(PositiveButtonText);
        public bool IsNegativeButtonVisible => !string.IsNullOrWhiteSpace(NegativeButtonText);

        public string PositiveButtonText { get; set; } = ApplicaStrings.Ok;

        public string NegativeButtonText { get; set; } = ApplicaStrings.Cancel;

        public RequestIntegerDialogViewModel(DialogInputIntegerSettings settings, ManualResetEvent manualResetEvent)
        {
            this.DialogSettings = settings;
            this.ManualResetEvent = manualResetEvent;
        }
    }
}
