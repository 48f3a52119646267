/*
 * Base for pages that show web content served locally. It resolves LocalServersManager and
 * AtviseManager lazily from IoC and takes its starting URL from AtviseManager in the constructor.
 * When ManageWebService is on and the local server is not listening, Initialize resets the
 * AtviseManager display stack to a root entry and starts listening. Release stops listening only
 * once that stack is empty, and the finalizer pops one display before releasing. ShowLoading,
 * HideLoading and OnError are empty hooks for subclasses.
 */
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.NFC;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices;
using ObvaVex.Commissioning.WebServices.Atvise.Services;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses
{
    public class WebContentViewModel : InteractionCommandsViewModel
    {
        #region Properties

        private LocalServersManager localServersManager;
        protected LocalServersManager LocalServersManager => localServersManager ?? (localServersManager = IoC.Instance.Resolve<LocalServersManager>());

        private AtviseManager atviseManager;
        protected AtviseManager AtviseManager => atviseManager ?? (atviseManager = IoC.Instance.Resolve<AtviseManager>());

        private string webContentUrl;
        public string WebContentUrl
        {
            get => webContentUrl;
            set
            {
                SetProperty(ref webContentUrl, value);
            }
        }

        private string domain;
        public string Domain
        {
            get => domain;
            set
            {
                SetProperty(ref domain, value);
            }
        }

        private bool manageWebService;
        public bool ManageWebService
        {
            get => manageWebService;
            set
            {
                SetProperty(ref manageWebService, value);
            }
        }

        private bool isDebuggable;
        public bool IsDebuggable
        {
            get => isDebuggable;
            set
            {
                SetProperty(ref isDebuggable, value);
            }
        }

        private IEnumerable<Cookie> cookies;
        public IEnumerable<Cookie> Cookies
        {
            get => cookies;
            set
            {
                // The value is assigned without an equality check, so every set raises
                // PropertyChanged, even when the same sequence is assigned again.
                cookies = value;
                OnPropertyChanged(nameof(Cookies));
            }
        }

        #endregion
        #region Constructors

        public WebContentViewModel()
        {
            ManageWebService = true;
            // Because AtviseManager is resolved here, the IoC container must already be set up
            // when this view model is constructed.
            WebContentUrl = AtviseManager.GetWebContentUrl(null);
        }

        #endregion

        #region Public Methods

        public void SetRootFolder(string rootFolder)
        {
            LocalServersManager.FilesRootPath = rootFolder;
        }
        public override void Initialize()
        {
            base.Initialize();

            // Fails fast with ArgumentNullException when no URL is set, before any server is
            // started.
            if (string.IsNullOrEmpty(WebContentUrl))
            {
                throw new System.ArgumentNullException(nameof(WebContentUrl));
            }

            if (ManageWebService && !LocalServersManager.IsActive)
            {
                AtviseManager.Clear();
                AtviseManager.AddDisplayToStack("_ root _");
                LocalServersManager.StartListen();
            }

            // The WorkspaceDesignerViewModel registration must be a WorkspaceManagerViewModel, or
            // this cast throws.
            IsDebuggable = ((WorkspaceManagerViewModel)IoC.Instance.Resolve<WorkspaceDesignerViewModel>()).IsDeveloperUser;

        }

        public override void Release()
        {
            // While other pages still have displays on the stack, the server keeps running. It
            // stops only when the count reaches zero.
            if (ManageWebService && AtviseManager.DisplaysCodesOnStack.Count() == 0)
            {
                LocalServersManager.StopListen();
            }
            
            base.Release();
        }

        public virtual void ShowLoading()
        {

        }

        public virtual void HideLoading()
        {

        }

        public virtual void OnError()
        {

        }

        #endregion

        protected override void OnFinalize()
        {
            // Pops a display before Release checks the stack, so the last collected page can bring
            // the count to zero and stop the server.
            if (ManageWebService)
            {
                AtviseManager.RemoveAndGetLastStackDisplay();
            }

            Release();

            base.OnFinalize();
        }
    }
}
