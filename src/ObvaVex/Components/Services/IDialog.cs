using ObvaVex.Components.ViewModels;

namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents a generic implementation of a dialog, using as reference the <see cref="INavigableViewModel"/> interface.
    /// </summary>
    public interface IDialog : INavigableViewModel
    {
        /// <summary>
        /// Show and appear this dialog as dialog window (modal) and return how the dialog is finished and <see cref="DialogResult"/>.
        /// </summary>
        DialogResult AppearDialog();
        /// <summary>
        /// Forces the window to appear windows has foreground window of the current application and put in an overhead position above the parent.
        /// </summary>
        void AppearForeground();

        /// <summary>
        /// Gets the <see cref="DialogResult" /> while the window is closes.
        /// </summary>
        DialogResult Result { get; }
    }
}
