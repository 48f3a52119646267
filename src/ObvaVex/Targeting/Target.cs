using System.Threading.Tasks;
using System.Xml.Linq;
using ObvaVex.Communication;
using ObvaVex.Components.Entities;
using ObvaVex.Components.Services;
using ObvaVex.Targeting.Messages;
using ObvaVex.Targeting.Resources;
using ObvaVex.Utils;

namespace ObvaVex
{
    /// <summary>
    /// Represents a device the application connects to. A target is kept in the targets list of
    /// the targets manager, which saves it with <see cref="SaveToXml"/> and creates it again, by its
    /// <see cref="Type"/>, with <see cref="LoadFromXml"/>.
    /// </summary>
    public abstract class Target : ServicesEntity
    {
        #region Constant Fields

        /// <summary>
        /// Name of the element written by SaveToXml for each target.
        /// </summary>
        internal const string XmlTag_Target = "target";

        /// <summary>
        /// Attribute holding <see cref="Type"/>, read by the targets manager to create the target.
        /// </summary>
        internal const string XmlTag_Type = "type";

        /// <summary>
        /// Element holding <see cref="Name"/>.
        /// </summary>
        internal const string XmlTag_Name = "name";

        #endregion

        #region Properties

        /// <summary>
        /// What the user gave to log in to the devices.
        /// </summary>
        public static UserLoginDocument UserLoginDocument { get; } = new UserLoginDocument();

        private string name;
        /// <summary>
        /// Gets or sets the name of the target.
        /// </summary>
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        /// <summary>
        /// Gets the type name of the target, saved with it so that it is created again as the
        /// same class.
        /// </summary>
        public abstract string Type { get; }

        /// <summary>
        /// Gets if the target is connected. <see cref="UpdateStatus"/> raises its change
        /// notification.
        /// </summary>
        public bool OnLine { get; protected set; }

        /// <summary>
        /// Gets if the target is connected to a local snapshot instead of a device.
        /// <see cref="UpdateStatus"/> raises its change notification.
        /// </summary>
        public bool OnLineSnapshot { get; protected set; }

        /// <summary>
        /// Gets if the target supports breakpoints.
        /// </summary>
        public bool BreakpointSupported { get; protected set; }

        /// <summary>
        /// Gets if this is the default target, the one made active when the targets are loaded.
        /// </summary>
        public bool IsDefault { get; protected set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a target with the given name.
        /// </summary>
        /// <param name="name">The <see cref="Name"/> of the target.</param>
        protected Target(string name)
        {
            this.name = name;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Connects to the target.
        /// </summary>
        /// <param name="channel">The transport channel to use; null creates the one of the target's settings.</param>
        /// <param name="password">The connection password.</param>
        /// <returns>True if connected, otherwise false.</returns>
        public abstract bool Connect(ICommChannel channel = null, string password = "");

        /// <summary>
        /// Connects to the target in the background, showing the loading operation.
        /// </summary>
        public Task ConnectAsync()
        {
            var operation = new LoadingOperation(string.Format(TargetingStrings.TargetConnecting, Name), TargetingStrings.TargetPleaseWait);
            return LoadingService.ExecuteOperationAsync(operation, () => { Connect(); });
        }

        /// <summary>
        /// Disconnects from the target.
        /// </summary>
        /// <returns>True if disconnected, otherwise false.</returns>
        public abstract bool Disconnect();

        /// <summary>
        /// Disconnects from the target in the background, showing the loading operation.
        /// </summary>
        public Task DisconnectAsync()
        {
            var operation = new LoadingOperation(string.Format(TargetingStrings.TargetDisconnecting, Name), TargetingStrings.TargetPleaseWait);
            return LoadingService.ExecuteOperationAsync(operation, () => { Disconnect(); });
        }

        /// <summary>
        /// Loads the target settings from the element written by <see cref="SaveToXml"/>.
        /// </summary>
        /// <param name="element">The target element.</param>
        public virtual void LoadFromXml(XElement element)
        {
            Name = element.ElementValue(XmlTag_Name, Name);
        }

        /// <summary>
        /// Sets the default settings of the target.
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Saves the target settings to a new element.
        /// </summary>
        /// <returns>The target element.</returns>
        public virtual XElement SaveToXml()
        {
            return new XElement(XmlTag_Target,
                                new XAttribute(XmlTag_Type, Type),
                                new XElement(XmlTag_Name, Name ?? string.Empty));
        }

        /// <summary>
        /// Synchronizes the target with the device.
        /// </summary>
        public abstract void Synchronize();

        /// <summary>
        /// Announces the status of the target.
        /// </summary>
        /// <param name="notify">If true, raises the change notifications of <see cref="OnLine"/> and <see cref="OnLineSnapshot"/>.</param>
        /// <param name="sendStatusMessage">If true, sends a <see cref="StatusMessage"/> with the name and the status of the target.</param>
        protected void UpdateStatus(bool notify, bool sendStatusMessage)
        {
            if (notify)
            {
                OnPropertyChanged(nameof(OnLine));
                OnPropertyChanged(nameof(OnLineSnapshot));
            }

            if (sendStatusMessage)
                Messenger.Instance.Send(new StatusMessage(Name, OnLine ? TargetStatus.online : TargetStatus.offline));
        }

        #endregion
    }
}
