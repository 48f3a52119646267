/*
 * Button sets a message dialog can show, each a fixed value starting at zero. A finished dialog
 * reports the button pressed within that set as a DialogResult.
 */
namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents all multiples types of buttons to show in a message.
    /// </summary>
    public enum DialogButton
    {
        /// <summary>
        /// No buttons; zero, so it is the default of an unset field.
        /// </summary>
        None = 0,

        /// <summary>
        /// Only OK button.
        /// </summary>
        OK = 1,
        /// <summary>
        /// OK and Cancel buttons.
        /// </summary>
        OKCancel = 2,
        /// <summary>
        /// Yes, No and Cancel buttons.
        /// </summary>
        YesNoCancel = 3,
        /// <summary>
        /// Yes and No buttons.
        /// </summary>
        YesNo = 4,
        /// <summary>
        /// Yes, Yes to All and No buttons.
        /// </summary>
        YesNoAll = 5,
    }
}
