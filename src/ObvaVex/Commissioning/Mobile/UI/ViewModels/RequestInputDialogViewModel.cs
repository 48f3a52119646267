/*
 * Backs a text input dialog described by DialogInputSettings: it maps the settings onto title,
 * message, placeholder, keyboard type and password masking, keeps the typed value and an error
 * text, and exposes the settings' Validate function for the view. The caller's ManualResetEvent
 * and the Result string are only stored here.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Components.Entities;
using ObvaVex.Components.Services;
using System;
using System.Threading;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class RequestInputDialogViewModel : NotificableEntity
    {
        private DialogInputSettings DialogSettings { get; }
        public ManualResetEvent ManualResetEvent { get; set; }
        public string Title => DialogSettings?.Title ?? DialogSettings?.Message ?? string.Empty;
        public bool IsTitleVisible => !string.IsNullOrWhiteSpace(Title);

        /// <summary>
        /// A Message alone is shown as the Title; the message line appears only when a title exists
        /// too, so the same text is never shown twice.
        /// </summary>
        public string Message => !string.IsNullOrWhiteSpace(DialogSettings?.Title) ? DialogSettings?.Message ?? string.Empty : string.Empty;
        public bool IsMessageVisible => !string.IsNullOrWhiteSpace(Message);
        public string Placeholder => !string.IsNullOrWhiteSpace((DialogSettings?.PlaceHolder)) ? DialogSettings.PlaceHolder : string.Empty;

        private string value;
        public string Value
        {
            // Until the user types, the settings' DefaultValue shows through; assigning null
            // returns to it.
            get => value ?? DialogSettings.DefaultValue ?? string.Empty;
            set { SetProperty(ref this.value, value); }
        }

        private string errorText;
        public string ErrorText
        {
            get => errorText ?? string.Empty;
            // IsErrorVisible is computed from ErrorText, so it is raised here by hand whenever the
            // text really changes.
            set { if (SetProperty(ref errorText, value)) OnPropertyChanged(nameof(IsErrorVisible)); }
        }

        public Func<string, string> Validate => DialogSettings.Validate;

        public bool IsErrorVisible => !string.IsNullOrWhiteSpace(ErrorText);

        public string Result { get; set; }
        
        /// <summary>
        /// Both password variants mask the entry, while KeyboardType still passes the exact variant
        /// through.
        /// </summary>
        public bool IsPassword => DialogSettings.Type == DialogInputType.Password 
                                    || DialogSettings.Type == DialogInputType.PasswordNumeric;
        public DialogInputType KeyboardType => DialogSettings.Type;
        public bool IsPositiveButtonVisible => !string.IsNullOrWhiteSpace(PositiveButtonText);
        public bool IsNegativeButtonVisible => !string.IsNullOrWhiteSpace(NegativeButtonText);

        public string PositiveButtonText { get; set; } = ApplicaStrings.Ok;

        public string NegativeButtonText { get; set; } = ApplicaStrings.Cancel;

        public RequestInputDialogViewModel(DialogInputSettings settings, ManualResetEvent manualResetEvent)
        {
            this.DialogSettings = settings;
            this.ManualResetEvent = manualResetEvent;
        }
    }
}
