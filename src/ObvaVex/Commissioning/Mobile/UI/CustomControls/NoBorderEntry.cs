/*
 * Adds a bindable placeholder colour to the standard text entry.
 */
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.CustomControls
{
    /// <summary>
    /// Entry for the UI with all borders disabled.
    /// </summary>
    public class NoBorderEntry : Entry
    {
        /// <summary>
        /// The default is read from the application resources when the type is first initialised,
        /// so Application.Current must already exist and hold a Color under that key.
        /// </summary>
        public static BindableProperty PlaceholderTextColorProperty = BindableProperty.Create(
            propertyName: "PlaceholderTextColor",
            returnType: typeof(Color),
            declaringType: typeof(NoBorderEntry),
            defaultValue: (Color)Application.Current.Resources["LabelColor2"]);

        #region Properties

        public Color PlaceholderTextColor
        {
            get { return (Color)GetValue(PlaceholderTextColorProperty); }
            set { SetValue(PlaceholderTextColorProperty, value); }
        }

        #endregion Properties
    }
}
