using System.Linq;
using System.Windows.Input;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Resources;
using ObvaVex.Components.Services;
using ObvaVex.Services;

namespace ObvaVex.Components.ViewModels
{
    /// <summary>
    /// View model of the device recover tool: it holds a break on a serial port of the host until the device
    /// that broke the communications responds again, then releases it.
    /// </summary>
    public class DeviceRecoverViewModel : BaseDialogViewModel
    {
        #region Constants

        /// <summary>
        /// Line settings used to open the port; the break does not depend on them.
        /// </summary>
        private const int BaudRate = 115200;
        private const int DataBits = 8;

        #endregion

        #region Attributes

        private string[] ports;
        private string selectedPort;
        private bool isBreaking;
        private ISerialPort port;

        private ICommand cmdBreak;
        private ICommand cmdStopBreak;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the serial ports of the host.
        /// </summary>
        public string[] Ports
        {
            get => ports;
            private set => SetProperty(ref ports, value);
        }

        /// <summary>
        /// Gets or sets the serial port to transmit the break through.
        /// </summary>
        public string SelectedPort
        {
            get => selectedPort;
            set => SetProperty(ref selectedPort, value);
        }

        /// <summary>
        /// Gets if the break is being transmitted.
        /// </summary>
        public bool IsBreaking
        {
            get => isBreaking;
            private set => SetProperty(ref isBreaking, value);
        }

        /// <summary>
        /// Command to start transmitting the break ({BREAK DEVICE}).
        /// </summary>
        public ICommand CmdBreak => cmdBreak ?? (cmdBreak = new DelegateCommand(Break));

        /// <summary>
        /// Command to stop transmitting the break ({STOP BREAK}).
        /// </summary>
        public ICommand CmdStopBreak => cmdStopBreak ?? (cmdStopBreak = new DelegateCommand(StopBreak));

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceRecoverViewModel"/> class.
        /// </summary>
        public DeviceRecoverViewModel()
        {
            Title = ComponentsStrings.MenuDeviceRecover;
            Message = ComponentsStrings.DeviceRecoverStep3;

            Ports = IoC.Instance.Resolve<ISerialService>().GetAvailablePorts();
            SelectedPort = Ports?.FirstOrDefault();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Releases the break when the tool is closed.
        /// </summary>
        public override void Disappear()
        {
            StopBreak();
            base.Disappear();
        }

        #endregion

        #region Private methods

        private void Break()
        {
            if (IsBreaking)
            {
                return;
            }

            port = string.IsNullOrEmpty(SelectedPort) ? null :
                IoC.Instance.Resolve<ISerialService>().CreatePort(SelectedPort, BaudRate, Parity.None, DataBits, StopBits.One);
            if (port == null)
            {
                DialogService.ShowMessage(new DialogMessageSettings(string.Format(ComponentsStrings.InvalidSerialCOMPort, SelectedPort),
                    ComponentsStrings.Error, DialogMessageType.Error));
                return;
            }

            port.Open();
            port.BreakState = true;

            IsBreaking = true;
            Message = ComponentsStrings.DeviceRecoverStep4;
        }

        private void StopBreak()
        {
            if (port != null)
            {
                port.BreakState = false;
                port.Close();
                port = null;
            }

            IsBreaking = false;
            Message = ComponentsStrings.DeviceRecoverStep3;
        }

        #endregion
    }
}
