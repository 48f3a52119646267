/*
 * Describes a platform-neutral web view whose behaviour is supplied from outside. Another
 * component hands in actions through the Register methods, and callers run them through CleanUp
 * and ExecuteJavaScriptCode, which do nothing until an action is registered. Load outcomes travel
 * the other way: the notify methods raise PageContentLoaded or Error for subscribers. Uri and
 * IsDebuggable are bindable properties, while AllowZoom and Cookies keep private fields and announce
 * each set by name.
 */
using System.Collections.Generic;
using System.Net;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.CustomControls
{
    /// <summary>
    /// Custom class for the webview.
    /// </summary>
    public class CustomWebView : View
    {
        /// <summary>
        /// Uri is stored through the bindable-property system, so it can be data-bound and defaults
        /// to null.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create(
                    propertyName: "Uri",
                    returnType: typeof(string),
                    declaringType: typeof(CustomWebView),
                    defaultValue: default(string));

        public static readonly BindableProperty IsDebuggableProperty = BindableProperty.Create(
            propertyName: "IsDebuggable",
            returnType: typeof(bool),
            declaringType: typeof(CustomWebView),
            defaultValue: false);

        /// <summary>
        /// Only one action of each kind is held, so each Register call replaces the previous one,
        /// and passing null turns it off again.
        /// </summary>
        private System.Action rendererCleanUp;
        private System.Action<string> javaScriptExecuter;
        private bool allowZoom;
        private bool isDebuggable;
        private IEnumerable<Cookie> cookies;

        #region Events

        public event System.EventHandler PageContentLoaded;
        public event System.EventHandler Error;

        #endregion Events

        #region Properties

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }

        /// <summary>
        /// Domain is a plain auto-property with no change notification, so a value set after the
        /// view is shown is not announced.
        /// </summary>
        public string Domain { get; set; }

        public bool AllowZoom
        {
            get => allowZoom;
            set
            {
                allowZoom = value;
                // The notification is raised on every assignment, even when the new value equals
                // the old one.
                OnPropertyChanged("AllowZoom");
            }
        }

        public bool IsDebuggable
        {
            get => (bool)GetValue(IsDebuggableProperty);
            set
            {
                SetValue(IsDebuggableProperty, value);
                OnPropertyChanged("IsDebuggable");
            }
        }

        /// <summary>
        /// The field holds the given sequence by reference, so replacing it raises Cookies, but
        /// changing items inside the same collection raises nothing.
        /// </summary>
        public IEnumerable<Cookie> Cookies
        {
            get => cookies;
            set
            {
                cookies = value;
                OnPropertyChanged("Cookies");
            }
        }

        #endregion Properties

        /// <summary>
        /// Registers the RendererCleanUp action.
        /// </summary>
        /// <param name="rendererCleanUp">The action that will be raised.</param>
        public void RegisterRendererCleanUp(System.Action rendererCleanUp)
        {
            this.rendererCleanUp = rendererCleanUp;
        }

        /// <summary>
        /// Registers the JavaScriptExecuter action.
        /// </summary>
        /// <param name="javaScriptExecuter">The action that will be raised.</param>
        public void RegisterJavaScriptExecuter(System.Action<string> javaScriptExecuter)
        {
            this.javaScriptExecuter = javaScriptExecuter;
        }

        /// <summary>
        /// Executes the CleanUp action.
        /// </summary>
        public void CleanUp()
        {
            // This does nothing until RegisterRendererCleanUp has supplied an action.
            rendererCleanUp?.Invoke();
        }

        /// <summary>
        /// Executes the JavaScriptExecuter action.
        /// </summary>
        /// <param name="jsCode">The JavaScript code.</param>
        public void ExecuteJavaScriptCode(string jsCode)
        {
            // The code string is passed on unchanged, and with no registered executer the call is
            // silently dropped.
            javaScriptExecuter?.Invoke(jsCode);
        }

        /// <summary>
        /// Notifies that the page content is loaded.
        /// </summary>
        public void NotifyPageContentLoaded()
        {
            PageContentLoaded?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Notifies that an error occurred while loading the page content.
        /// </summary>
        public void NotifyError()
        {
            // The event carries no details, so subscribers only learn that loading failed.
            Error?.Invoke(this, System.EventArgs.Empty);
        }
    } //CustomWebView
}
