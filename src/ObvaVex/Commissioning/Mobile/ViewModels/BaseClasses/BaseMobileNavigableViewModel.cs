/*
 * Base view model for mobile pages that are passed to Navigator to appear and disappear. The
 * workspace and the NFC manager are resolved from IoC on first access and then cached per
 * instance. Appear hands the instance to Navigator. Disappear first runs Release through
 * ReleaseContext and then hands the instance to Navigator. A finalizer calls OnFinalize so
 * subclasses can clean up when the instance is collected.
 */
using ObvaVex.Commissioning.Contracts;
using ObvaVex.Commissioning.Mobile.NFC;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.Services;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;
using ObvaVex.Utils;
using System.Linq;
using System.Reflection;

namespace ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses
{
    public class BaseMobileNavigableViewModel : BaseServicesViewModel, INavigableViewModel, IInitializer, IReleaser
    {
        private MobileWorkspace mobileWorkspace;
        public MobileWorkspace MobileWorkspace
        {
            // The WorkspaceDesignerViewModel registration is cast to MobileWorkspace, so it must
            // resolve to that type. Otherwise an InvalidCastException is thrown on first access.
            get => mobileWorkspace ?? (mobileWorkspace = (MobileWorkspace)IoC.Instance.Resolve<WorkspaceDesignerViewModel>());
        }

        private BaseNFCManager baseNFCManager;
        public BaseNFCManager NFCManager => baseNFCManager ?? (baseNFCManager = IoC.Instance.Resolve<BaseNFCManager>());

        /// <summary>
        /// Hides the base member of the same name and defaults to true. Code that reaches the
        /// object through the base type sees the base member instead.
        /// </summary>
        public new bool ShowInChildPage { get; set; } = true;

        private string pageTitle = string.Empty;
        public string PageTitle { get => pageTitle;
            set
            {
                SetProperty(ref pageTitle, value);
            }
        }

        public BaseMobileNavigableViewModel()
        {
           
        }

        ~BaseMobileNavigableViewModel()
        {
            OnFinalize();
        }

        /// <summary>
        /// Called when the view model is collected.
        /// </summary>
        protected virtual void OnFinalize()
        {
        }

        #region ViewModelDesigner Base

        public BaseMobileNavigableViewModel Parent { get; set; }
        public string BindId { get; set; }

        public bool IsModal { get; set; }

        public virtual void Appear()
        {
            Navigator.Instance.Appear(this);
        }
        public virtual void Disappear()
        {
            // Release runs before Navigator is told, so subclass cleanup such as unsubscribing
            // events happens on every Disappear.
            ReleaseContext(this);
            Navigator.Instance.Disappear(this);
        }

        public virtual void Initialize()
        {
        }

        public virtual void Release()
        {
        }

        /// <summary>
        /// Calls Initialize only when the object implements IInitializer. Other objects and null
        /// are ignored.
        /// </summary>
        public static void InitializeContext(object context)
        {
            (context as IInitializer)?.Initialize();
        }
        public static void ReleaseContext(object context)
        {
            (context as IReleaser)?.Release();
        }

        /// <summary>
        /// Uses reflection on the runtime type to raise PropertyChanged for every property with a
        /// public getter. It then repeats the same for each Parent up the chain, so bound parent
        /// views refresh as well.
        /// </summary>
        public void PropagateRefreshAllPublicProperties()
        {
            GetType().GetProperties().Where(propertyInfo => propertyInfo.GetMethod != null && propertyInfo.GetMethod.IsPublic)
                .ForEach(propertyInfo => OnPropertyChanged(propertyInfo.Name));
            Parent?.PropagateRefreshAllPublicProperties();
        }

        #endregion
    }
}
