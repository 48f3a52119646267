/*
 * Backs a property panel that shows whichever object arrives in a PropertiesMessage. The
 * constructor subscribes to the messenger and OnDispose unsubscribes. Each new object is unwrapped
 * from an IPropertiesProvider and, when a matching IPropertiesDescriptor exists, wrapped in it,
 * then exposed through Properties. Resettable drives the reset command. The Empty classes are
 * returned whenever nothing is shown, so bindings never read null.
 */
using System.ComponentModel;
using System.Windows.Input;

using ObvaVex.Components.Commands;
using ObvaVex.Components.Contracts;
using ObvaVex.Components.Descriptors;
using ObvaVex.Components.Descriptors.Properties;
using ObvaVex.Components.Messages;
using ObvaVex.Components.Services;

namespace ObvaVex.Components.ViewModels
{
    public class PropertiesViewModel : BaseNavigableViewModel, IRefreshPropertyDescriptor
    {
        #region Attributes

        /// <summary>
        /// Shared placeholders returned by the getters whenever the backing fields are null.
        /// </summary>
        private readonly EmptyProperties EmptyProperties = new EmptyProperties();
        private readonly EmptyResettable EmptyResettable = new EmptyResettable();

        /// <summary>
        /// The last object received. It is compared by reference, so sending the same object again
        /// does nothing.
        /// </summary>
        private object instance;

        #endregion

        #region Properties

        public IProperties Properties
        {
            // Never null: the placeholder is returned when no object is shown.
            get => properties ?? EmptyProperties;
            set => SetProperty(ref properties, value);
        }
        private IProperties properties;

        public IResettable Resettable
        {
            get => resettable ?? EmptyResettable;
            set => SetProperty(ref resettable, value);
        }
        private IResettable resettable;

        public string FilterText
        {
            get => filterText;
            set
            {
                if (SetProperty(ref filterText, value))
                    OnPropertyChanged("IsFilterActive");
            }
        }
        private string filterText;

        public bool IsCategorized
        {
            get => isCategorized;
            set => SetProperty(ref isCategorized, value);
        }
        /// <summary>
        /// The panel starts grouped by category.
        /// </summary>
        private bool isCategorized = true;

        public bool IsFilterActive
        {
            get => !string.IsNullOrEmpty(FilterText);
        }

        #endregion

        #region Commands

        public ICommand CmdResetToDefault
        {
            get => cmdResetToDefault ??
                (cmdResetToDefault = new DelegateCommand(ResetToDefault));
        }
        private ICommand cmdResetToDefault;

        #endregion

        #region Constructors

        public PropertiesViewModel()
        {
            // InitializeMessages is virtual and is called from this constructor, so an override
            // runs before the derived constructor body.
            InitializeMessages();
        }

        #endregion

        #region Publics

        protected override void OnDispose()
        {
            Messenger.Instance.Unregister(this);
            base.OnDispose();
        }

        protected virtual void InitializeMessages()
        {
            // Registered against this instance, which is what lets Unregister(this) in OnDispose
            // remove it.
            Messenger.Instance.Register<PropertiesMessage>(this, OnPropertiesMessage);
        }

        protected void UpdateInstance(object instance)
        {
            if (this.instance != instance)
            {
                this.instance = instance;
                UpdateProperties(instance);
            }
        }

        #endregion

        #region Messages

        private void OnPropertiesMessage(PropertiesMessage message)
        {
            UpdateInstance(message.Properties);
            // Appear is called only when the message asks for activation, so the panel can be
            // updated without being brought forward.
            if (message.Activate)
                Appear();
        }

        #endregion

        #region Command Handlers

        private void ResetToDefault()
        {
            // Uses the field rather than the property, so the placeholder, which cannot reset, is
            // skipped.
            if (resettable != null)
                resettable.Reset();
        }

        #endregion

        #region Helpers

        private void UpdateProperties(object component)
        {
            // The previous descriptor is deinitialized before anything new is built, and
            // Properties falls back to the placeholder. A null component leaves it there.
            if (properties != null)
            {
                if (properties is IPropertiesDescriptor desc)
                    desc.Deinitialize();
                Properties = null;
            }
            Resettable = null;
            if (component != null)
            {
                // A provider hands back the object to show. Reset support and the descriptor are
                // then looked up on that object, not on the provider.
                if (component is IPropertiesProvider props)
                    component = props.GetProperties();
                Resettable = component as IResettable;
                // A found descriptor is initialized with this view model as its refresher and is
                // shown in place of the component, so Properties then holds the descriptor.
                if (DescriptorHelper.GetDescriptor<IPropertiesDescriptor>(component) is IPropertiesDescriptor descriptor)
                {
                    descriptor.Initialize(this, component);
                    component = descriptor;
                }
                // Anything that is neither a descriptor nor IProperties becomes null here, which
                // the getter turns into the placeholder.
                Properties = component as IProperties;
            }
        }

        public void RefreshValue(object component)
        {
            // A descriptor is unwrapped to its Value before rebuilding, so the rebuild starts from
            // the underlying object. The instance field is not changed.
            if (component is IPropertiesDescriptor desc)
                UpdateProperties(desc.Value);
            else
                UpdateProperties(component);
        }

        #endregion
    }
    /// <summary>
    /// Placeholder shown when no object is selected. Both members carry Browsable(false), so the
    /// property grid hides them.
    /// </summary>
    public class EmptyProperties : IProperties
    {
        #region IProperties Members

        [Browsable(false)]
        public string PropertyTitle => "Empty";

        [Browsable(false)]
        public string PropertyType => "Empty";

        #endregion
    }
    /// <summary>
    /// Placeholder that reports it cannot reset and does nothing when Reset is called.
    /// </summary>
    public class EmptyResettable : IResettable
    {
        #region IResettable Members

        public bool CanReset => false;

        public void Reset() { }

        #endregion
    }
}
