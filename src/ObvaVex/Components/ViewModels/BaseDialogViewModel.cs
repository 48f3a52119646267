/*
 * View model shown as a dialog. AppearDialog shows it as modal through the Navigator, with the
 * loading indicator suspended, and blocks the caller until the dialog closes; it then returns
 * Result. SetResult stores the result and closes the dialog, so an override that does not call
 * the base keeps the dialog open. A dialog closed any other way returns None. Shown with Appear
 * instead, the dialog does not block, and Result can be read once it is set.
 */
using System.Threading;

using ObvaVex.Components.Services;

namespace ObvaVex.Components.ViewModels
{
    /// <summary>
    /// Represents a view model shown as a dialog that ends with a <see cref="DialogResult"/>.
    /// </summary>
    public abstract class BaseDialogViewModel : BaseNavigableViewModel, IDialog
    {
        #region Attributes

        /// <summary>
        /// Signaled while the dialog is closed. AppearDialog resets it and waits on it.
        /// </summary>
        private readonly ManualResetEvent closedEvent = new ManualResetEvent(true);

        #endregion

        #region Properties

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }
        private string title;

        public string Message
        {
            get => message;
            set => SetProperty(ref message, value);
        }
        private string message;

        /// <summary>
        /// Gets or sets the image source to show on header.
        /// </summary>
        public string Image
        {
            get => image;
            set => SetProperty(ref image, value);
        }
        private string image;

        /// <summary>
        /// Gets the result the dialog ended with; None while it has not ended.
        /// </summary>
        public DialogResult Result
        {
            get => result;
            private set => SetProperty(ref result, value);
        }
        private DialogResult result;

        #endregion

        #region Publics

        /// <summary>
        /// Shows this view model as a modal dialog and waits until it closes.
        /// </summary>
        /// <returns>The result set by <see cref="SetResult"/>, or None.</returns>
        public virtual DialogResult AppearDialog()
        {
            Result = DialogResult.None;
            IsModal = true;
            closedEvent.Reset();
            try
            {
                LoadingService.Suspend();
                DispatcherService.ExecuteOnUiThread(Appear);
                closedEvent.WaitOne();
            }
            finally
            {
                LoadingService.Resume();
            }
            return Result;
        }

        /// <summary>
        /// Brings the view of this view model to the front.
        /// </summary>
        public void AppearForeground()
        {
            DispatcherService.ExecuteOnUiThread(Appear);
        }

        public override void Disappear()
        {
            base.Disappear();
            closedEvent.Set();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Ends the dialog with the given result and closes it.
        /// </summary>
        protected virtual void SetResult(DialogResult result)
        {
            Result = result;
            Disappear();
        }

        #endregion
    }
}
