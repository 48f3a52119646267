/*
 * Exposes the operation currently in progress and a command that marks a given operation as
 * canceled.
 */
using System.Windows.Input;

using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;

namespace ObvaVex.Components.ViewModels
{
    public class LoadingViewModel : BaseNavigableViewModel
    {
        #region Properties

        public LoadingOperation CurrentOperation
        {
            get => currentOperation;
            set => SetProperty(ref currentOperation, value);
        }
        private LoadingOperation currentOperation;

        #endregion

        #region UI Commands

        public ICommand CmdCancelOperation
        {
            // Created on first read and reused afterwards. Its command parameter is the operation
            // to cancel.
            get => cmdCancelOperation ?? (cmdCancelOperation = new DelegateCommand<LoadingOperation>(CancelOperation));
        }
        private ICommand cmdCancelOperation;

        private void CancelOperation(LoadingOperation operation)
        {
            // A null parameter is ignored. Otherwise only the IsCanceled flag is set; nothing here
            // stops the operation itself.
            if (operation != null)
                operation.IsCanceled = true;
        }

        #endregion
    }
}
