/*
 * Base for modal popup view models. The constructor marks every instance modal, and the lazily
 * created OnCancel command closes the popup through Disappear. Subclasses change that by
 * overriding ExecuteOnCancel.
 */
using ObvaVex.Commissioning.Resources;
using ObvaVex.Components.Commands;
using System.Windows.Input;

namespace ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses
{
    public abstract class CustomPopupViewModel : BaseMobileNavigableViewModel
    {
        private string title = string.Empty;
        public string Title {
            get => title;
            set
            {
                SetProperty(ref title, value);
            }
        }

        private string cancelText = string.Empty;
        public string CancelText
        {
            get => cancelText;
            set
            {
                SetProperty(ref cancelText, value);
            }
        }

        public CustomPopupViewModel()
        {
            IsModal = true;
        }
        protected ICommand onCancel;

        public ICommand OnCancel => onCancel ?? (onCancel = new DelegateCommand(ExecuteOnCancel));
        
        /// <summary>
        /// Default cancel behaviour. An override that skips the base call must call Disappear
        /// itself to close the popup.
        /// </summary>
        protected virtual void ExecuteOnCancel()
        {
            Disappear();
        }
    }
   
}
