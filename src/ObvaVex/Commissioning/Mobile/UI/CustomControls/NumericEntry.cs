/*
 * Extends the standard entry with display options that are plain properties, so changing them
 * raises no change notification.
 */
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.CustomControls
{
    /// <summary>
    /// Entry for numeric values.
    /// </summary>
    public class NumericEntry : Entry
    {
        #region Properties

        public bool ShowLine { get; set; }
        public bool ShowShadow { get; set; }
        public bool SelectAllOnFocus { get; set; }
        public string HilightBackgroundColor { get; set; }
        public string Padding { get; set; }

        #endregion Properties

        /// <summary>
        /// Default constructor.
        /// </summary>
        public NumericEntry()
        {
            // By default the line is shown, there is no shadow and no select-all, the highlight
            // colour is an empty string and Padding stays null.
            ShowLine = true;
            ShowShadow = false;
            SelectAllOnFocus = false;
            HilightBackgroundColor = string.Empty;
            Padding = null;
        }
    }
}
