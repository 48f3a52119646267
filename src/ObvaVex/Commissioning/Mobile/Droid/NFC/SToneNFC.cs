/*
 * An NFC adapter that handles pending NFC work when the adapter is connected and the manager is
 * not paused. The work runs inside a loading operation shown by the loading service. It performs
 * the manager's pending request if that has not yet been done, or otherwise the default read when
 * that option is enabled. The executing flag makes a second run that starts while one is in
 * progress return at once.
 */
using ObvaVex.Commissioning.Mobile.Droid.Services;
using ObvaVex.Commissioning.Mobile.NFC;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Mobile.NFC;
using ObvaVex.Components.Services;
using System;

namespace ObvaVex.Commissioning.Mobile.Droid.NFC
{
    public class SToneNFC : BaseNFCAdapter 
    {
        #region Private Fields
        private readonly DroidNFCManager nfcManager;

        private ILoadingService loadingService;
        private bool executing = false;

        #endregion

        #region Public Properties

        public ILoadingService LoadingService
        {
            // The loading service is resolved from the IoC container on first access and then
            // cached.
            get { return loadingService ?? (loadingService = ObvaVex.IoC.Instance.Resolve<ILoadingService>()); }
        }

        #endregion

        #region CTOR
        public SToneNFC(BaseNFCManager nfcManager)
        {
            if (nfcManager == null)
            {
                throw new ArgumentNullException(nameof(nfcManager));
            }

            // The cast throws InvalidCastException if the manager is not a DroidNFCManager.
            this.nfcManager = (DroidNFCManager)nfcManager;
        }
        #endregion

        #region Overrides
        protected override void ProcessNfcPendigRequests()
        {
            if (IsConnected && !nfcManager.IsPaused)
            {
                LoadingOperation loadingOperation = new LoadingOperation(ApplicaStrings.PleaseWait, ApplicaStrings.Loading, 100);

                LoadingService.ExecuteOperationAsync(loadingOperation, () =>
                {
                    // A run that overlaps one already in progress is dropped, not queued.
                    if(executing)
                    {
                        return;
                    }
                    executing = true;

                    try
                    {
                        // A pending request is handled only once; after it has been performed,
                        // later runs fall through to the default read.
                        if (nfcManager.PendingRequest != null && !nfcManager.PendigRequestAlreadyPerformed())
                        {
                            // Managed at foreground
                            nfcManager.ManageRequest(loadingOperation);
                        }
                        else if (nfcManager.UseDefaultAction)
                        {
                            nfcManager.ReadRequest();
                        }
                    }
                    finally 
                    {
                        // Clearing the flag in finally means an exception does not leave later
                        // requests blocked.
                        executing = false;
                    }
                });
            }
        }
        #endregion
    }
}
