/*
 * Popup view model that waits for a single NFC authentication, read or write to finish. Assigning
 * a new NfcRequest value starts the matching NFCManager request. The completion events then close
 * the popup and raise OperationCompleted. Handlers are attached in the constructor and removed in
 * OnDispose. Cancelling runs CancelAction and clears the pending NFC request.
 */
using ObvaVex.Commissioning.Mobile.NFC.Events;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Components.Services;
using ObvaVex.Mobile.NFC.Events;
using System;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class NfcPopupViewModel: CustomPopupViewModel
    {
        #region Public-Properties
        private NfcRequest nfcRequest;
        public NfcRequest NfcRequest
        {
            get
            {
                return nfcRequest;
            }
            set
            {
                // A request is sent only when SetProperty returns true. Values other than Auth,
                // Write and Read start nothing.
                if(SetProperty(ref nfcRequest, value))
                {
                    switch (nfcRequest)
                    {
                        case NfcRequest.Auth:
                            NFCManager.AuthenticateRequest();
                            break;
                        case NfcRequest.Write:
                            NFCManager.WriteRequest();
                            break;
                        case NfcRequest.Read:
                            NFCManager.ReadRequest();
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Raised after the popup has disappeared, for any of the read, write, authentication or
        /// header-write completions.
        /// </summary>
        public event EventHandler OperationCompleted;
        public Action CancelAction { get; set; }
        #endregion

        #region Constructor-Destructor
        public NfcPopupViewModel()
        {
            CancelText = ApplicaStrings.Cancel;
            NFCManager.NfcReadDataCompleted += NfcService_NfcReadDataCompleted;
            NFCManager.NfcWriteCompleted += NfcService_NfcOperationCompleted;
            NFCManager.NfcAuthCompleted += NfcService_NfcOperationCompleted;
            NFCManager.NfcWriteHeaderCompleted += NfcService_NfcOperationCompleted;
            NFCManager.ProjectChanged += NFCManager_ProjectChanged;
        }

        protected override void OnDispose()
        {
            NFCManager.NfcReadDataCompleted -= NfcService_NfcReadDataCompleted;
            NFCManager.NfcWriteCompleted -= NfcService_NfcOperationCompleted;
            NFCManager.NfcAuthCompleted -= NfcService_NfcOperationCompleted;
            NFCManager.NfcWriteHeaderCompleted -= NfcService_NfcOperationCompleted;
            NFCManager.ProjectChanged -= NFCManager_ProjectChanged;
            base.OnDispose();
        }
        #endregion

        #region Protected-Methods
        protected override void ExecuteOnCancel()
        {
            // CancelAction runs first, then the pending NFC request is cleared, then the base
            // cancel runs.
            CancelAction?.Invoke();

            NFCManager.ClearPendingRequest();
            base.ExecuteOnCancel();
        }
        #endregion

        #region Private-Methods
        /// <summary>
        /// The data that was read is discarded here; a read completion is handled like any other
        /// completion.
        /// </summary>
        private void NfcService_NfcReadDataCompleted(object sender, byte[] e)
        {
            NfcService_NfcOperationCompleted(sender, EventArgs.Empty);
        }

        private void NfcService_NfcOperationCompleted(object sender, EventArgs e)
        {
            // The popup is hidden before subscribers are notified.
            this.Disappear();
            OperationCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void NFCManager_ProjectChanged(object sender, NFCHeaderEventArg e)
        {
            // The handler detaches itself while the error dialog is open, so repeated project
            // changes do not stack more dialogs. It reattaches only when the dialog result is not
            // OK. On OK, the workspace is closed without awaiting the close.
            NFCManager.ProjectChanged -= NFCManager_ProjectChanged;
            NfcService_NfcOperationCompleted(sender, null);
            if(DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.ProjectChanged,
                                          null,
                                        DialogMessageType.Error,
                                          DialogButton.OK)) == DialogResult.OK)
            {
                MobileWorkspace.Close(true).ConfigureAwait(false);
            }
            else
            {
                NFCManager.ProjectChanged += NFCManager_ProjectChanged;
            }
        }
        #endregion
    }
}
