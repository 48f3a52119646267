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
        /// <summary>
        /// Same as <see cref="OK"/>.
        /// </summary>
        Ok = OK,
        /// <summary>
        /// Same as <see cref="OKCancel"/>.
        /// </summary>
        OkCancel = OKCancel,
        /// <summary>
        /// Same as <see cref="YesNoCancel"/>.
        /// </summary>
        yesNoCancel = YesNoCancel,
        /// <summary>
        /// Only Cancel button.
        /// </summary>
        Cancel = 6,
        /// <summary>
        /// Only Yes button.
        /// </summary>
        Yes = 7,
        /// <summary>
        /// Yes, Yes to All, No, No to All and Cancel buttons.
        /// </summary>
        YesNoAllCancel = 8,
        /// <summary>
        /// Yes, No and a neutral button.
        /// </summary>
        YesNoNeutral = 9,
        /// <summary>
        /// Ignore and Abort buttons.
        /// </summary>
        ignoreAbort = 10,
    }
}
