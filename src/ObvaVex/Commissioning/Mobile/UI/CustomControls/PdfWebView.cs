/*
 * Extends the standard web view with a bindable path to a PDF file.
 */
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.CustomControls
{
    /// <summary>
    /// Webview for displaying pfd files.
    /// </summary>
    public class PdfWebView : WebView
    {
        /// <summary>
        /// The default is null, and because the property is bindable, setting a new path raises a
        /// property change that other code can react to. This class itself never reads the path.
        /// </summary>
        public static readonly BindableProperty PdfFilePathProperty = BindableProperty.Create(
            propertyName: "PdfFilePath",
            returnType: typeof(string),
            declaringType: typeof(PdfWebView),
            defaultValue: default(string));

        #region Properties

        public string PdfFilePath
        {
            get { return (string)GetValue(PdfFilePathProperty); }
            set { SetValue(PdfFilePathProperty, value); }
        }

        #endregion Properties        
    }
}
