/*
 * Exposes a message dialog's title and message from DialogMessageSettings, each falling back to
 * empty text and marked visible only when non-blank; it carries no buttons, wait handle or result.
 */
using ObvaVex.Components.Entities;
using ObvaVex.Components.Services;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class ShowMessageAsyncViewModel : NotificableEntity
    {
        private DialogMessageSettings DialogSettings { get; }
        public string Title => DialogSettings?.Title ?? string.Empty;
        public bool IsTitleVisible => !string.IsNullOrWhiteSpace(Title);

        public string Message => DialogSettings?.Message ?? string.Empty;
        public bool IsMessageVisible => !string.IsNullOrWhiteSpace(Message);

        public ShowMessageAsyncViewModel(DialogMessageSettings settings)
        {
            this.DialogSettings = settings;
            
        }
    }
}
