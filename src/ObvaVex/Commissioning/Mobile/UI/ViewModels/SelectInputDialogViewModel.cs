/*
 * Backs a selection dialog whose choices come from DialogInputSettings.Values, with single or
 * multiple selection copied from the settings at construction. The chosen items go into the Result
 * array, and the ManualResetEvent is only stored here.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Components.Entities;
using ObvaVex.Components.Services;
using System.Collections.Generic;
using System.Threading;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class SelectInputDialogViewModel : NotificableEntity
    {
        private DialogInputSettings DialogSettings { get; }
        public ManualResetEvent ManualResetEvent { get; set; }
        public string Title => DialogSettings?.Title ?? DialogSettings?.Message ?? string.Empty;
        public bool IsTitleVisible => !string.IsNullOrWhiteSpace(Title);
        public bool IsNegativeButtonVisible => !string.IsNullOrWhiteSpace(NegativeButtonText);
        public string Message => !string.IsNullOrWhiteSpace(DialogSettings?.Title) ? DialogSettings?.Message ?? string.Empty : string.Empty;
        public bool IsMessageVisible => !string.IsNullOrWhiteSpace(Message);
        public string Ok => ApplicaStrings.Ok;
        public string Cancel => ApplicaStrings.Cancel;
        public bool MultiSelect { get; set; }
        /// <summary>
        /// A null Values list reads as empty, so the dialog opens with no choices rather than
        /// failing.
        /// </summary>
        public IList<string> Values => DialogSettings.Values ?? new List<string>();
        public string[] Result { get; set; }

        public string NegativeButtonText { get; set; } = ApplicaStrings.Cancel;

        public SelectInputDialogViewModel(DialogInputSettings settings, ManualResetEvent manualResetEvent)
        {
            DialogSettings = settings;
            ManualResetEvent = manualResetEvent;
            // settings is dereferenced here, so it must not be null even though the text getters
            // tolerate a null DialogSettings.
            MultiSelect = settings.MultiSelect;
        }
    }
}
