/*
 * Holds the connection settings and device state of one controller target and drives every
 * exchange with it through an ICommMaster. Connecting first validates the settings and builds a
 * CommMaster for the chosen transport and encapsulation. It then connects, asking for a password
 * when the device demands one, and runs OnConnect to synchronize, start monitoring and read device
 * details; a failed first attempt may be retried once with another encapsulation. Downloads check
 * the file against the device, then run the master's download procedure while a chain of callbacks
 * handles progress, permission dialogs and monitoring pauses. All user prompts go through the
 * InteractDialog delegate, which HideUserInterface can swap for one that silently returns null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using ObvaVex;
using ObvaVex.Communication;
using ObvaVex.Components.Resources;
using ObvaVex.Components.Services;
using ObvaVex.Services;
using ObvaVex.Utils;
using ObvaVex.Targeting.Messages;
using ObvaVex.Components;
using ObvaVex.Components.Commands;
using Zalmerio.CCFile;
using Plugin.BluetoothLE;
using ObvaVex.Targeting.Resources;
using ObvaVex.Targeting.DataLogs;

namespace ObvaVex.Targeting.BusinessModels
{
    /// <summary>
    /// Extends Target with a live device link. Master and Memory are replaced on every connection
    /// attempt that reaches ConnectToMaster and are kept after disconnecting, so members that read
    /// Master only work once such an attempt has happened.
    /// </summary>
    public class RuntimeTarget : Target
    {
        #region Constant Fields

        /// <summary>
        /// Element names written by SaveToXml and read back by LoadFromXml; changing one means
        /// values saved under the old name are no longer found.
        /// </summary>
        private const string XmlTag_CommunicationType = "communicationtype";
        private const string XmlTag_HostName = "hostname";
        private const string XmlTag_HostPort = "hostport";
        private const string XmlTag_SerialComPort = "serialcomport";
        private const string XmlTag_SerialBaudrate = "serialbaudrate";
        private const string XmlTag_SerialDataBits = "serialdatabits";
        private const string XmlTag_SerialParity = "serialparity";
        private const string XmlTag_SerialStopBits = "serialstopbits";
        private const string XmlTag_SerialModbusNode = "serialmodbusnode";
        private const string XmlTag_EncryptionMode = "encryptionmode";
        private const string XmlTag_EncryptionPassword = "encryptionpassword";

        /// <summary>
        /// Reset applies the host and serial defaults. LoadFromXml passes the same values as
        /// literals, so editing a constant here does not change what LoadFromXml falls back to.
        /// </summary>
        public const CommMasterTypes.CommTypes DefaultCommType = CommMasterTypes.CommTypes.SSCP;
        public const string DefaultHostName = "localhost";
        public const int DefaultHostPort = 4122;
        /// <summary>
        /// Equals the cap that SerialModbusNode's setter enforces, so the default is also the
        /// highest node the property accepts.
        /// </summary>
        public const byte DefaultSerialModbusNode = 248;
        public const CommMasterTypes.Baudrates DefaultSerialBaudrate = CommMasterTypes.Baudrates.RATE_115200;
        public const CommMasterTypes.Bits DefaultSerialDataBits = CommMasterTypes.Bits.BITS_8;
        public const Parity DefaultSerialParity = Parity.None;
        public const StopBits DefaultSerialStopBits = StopBits.One;
        public const CommMasterTypes.EncryptionType DefaultEncryptionMode = CommMasterTypes.EncryptionType.Plain;

        #endregion

        #region Fields 

        /// <summary>
        /// Guards Disconnect with a non-blocking TryEnter: a second thread disconnecting at the
        /// same time gets false back at once instead of waiting or running OnDisconnect twice.
        /// </summary>
        private readonly object disconnectLock = new object();

        #endregion

        #region Private Detect Devices Members 

        /// <summary>
        /// Set while DetectDevices runs, so selecting the "Detect ..." entry again during a scan
        /// returns at once instead of starting another discovery.
        /// </summary>
        bool detectionInProgress = false;

        #endregion

        /// <summary>
        /// SegmentAddress must exist before anything synchronizes, and Reset fills the host and
        /// serial settings. CommunicationType is set neither here nor by Reset, so the SSCP test
        /// sees the field's default value. The target is marked default only when that test,
        /// localhost, the default port and the exact name all match.
        /// </summary>
        public RuntimeTarget(string name) : base(name)
        {
            this.SegmentAddress = new Dictionary<SegmentKind, uint>();
            BreakpointSupported = true;
            Reset();

            if (CommunicationType == CommMasterTypes.CommTypes.SSCP && HostIP == DefaultHostName &&
                    HostPort == DefaultHostPort && name.Equals("PC-Simulator"))
                IsDefault = true;
        }

        /// <summary>
        /// Used for the download only when the device reports FTIF_DEVICE_ACTIVE_SECURITY;
        /// otherwise OnFullDownload sends Plain regardless of this value.
        /// </summary>
        public CommMasterTypes.EncryptionType Encryption 
        {
            get => encryption;
            set => SetProperty(ref encryption, value);
        }

        /// <summary>
        /// Assigned in ConnectToMaster before its Connect call, so a failed attempt still leaves it
        /// set and Disconnect can unsubscribe its events.
        /// </summary>
        public ICommMaster Master { get; protected set; }

        /// <summary>
        /// Error text of the latest Master.Connect call in ConnectToMaster; null or empty is what
        /// that method treats as success.
        /// </summary>
        public string ConnectionError { get; private set; }

        /// <summary>
        /// Warning text from the out parameter of the latest Master.Connect; after a successful
        /// connection it is shown in a warning dialog.
        /// </summary>
        public string ConnectionWarning { get; private set; }

        /// <summary>
        /// Created for each connection over the new master. Monitoring is switched on in OnConnect
        /// and off around downloads and in OnDisconnect.
        /// </summary>
        public CommMemory Memory { get; protected set; }

        /// <summary>
        /// Sent as the download password in OnFullDownload and persisted under the
        /// encryptionpassword element.
        /// </summary>
        public string PasswordBinary
        {
            get => passwordBinary;
            set => SetProperty(ref passwordBinary, value);
        }

        /// <summary>
        /// Receives the password ConnectToMaster used for its second connect; the connect calls
        /// themselves take their password from the parameter, not from here.
        /// </summary>
        public string PasswordConnection
        {
            get => passwordConnection;
            set => SetProperty(ref passwordConnection, value);
        }

        /// <summary>
        /// Filled by UpdateSegmentAddress from the master's memory info on each online synchronize.
        /// The instance is only assigned in the constructor, so code holding the reference sees
        /// every update.
        /// </summary>
        public Dictionary<SegmentKind, uint> SegmentAddress { get; private set; }

        /// <summary>
        /// Passed to Master.Connect as the maximum data transmission buffer length.
        /// ConnectToRuntime only recomputes it for Bluetooth LE, from the MTU; for other transports
        /// the caller's value or the last computed one is used.
        /// </summary>
        public int MaxTransmissionBufferSize { get; set; }

        #region UI Hiding Support

        /// <summary>
        /// Swaps InteractDialog. True installs a delegate that returns null for every dialog; false
        /// clears the field so the next read rebuilds the default DialogService dispatcher. Callers
        /// treat a null answer as refusal: for example, FullDownload stops at its Yes/No prompt and
        /// ConnectToMaster disconnects instead of asking for a password. Setting false also
        /// discards any custom delegate assigned earlier.
        /// </summary>
        public bool HideUserInterface
        {
            get => hideUserInterface;
            set
            {
                if(value)
                {
                    //Hide the User Interface
                    InteractDialog = new Func<InteractDialogTypes,DialogSettings, object>((type, settings) =>
                    {
                        // Do Nothing
                        return null;
                    });
                }
                else
                {
                    //Show the User Interface
                    InteractDialog = null;
                }
                hideUserInterface = value;
            }
        }

        /// <summary>
        /// Lazily builds the default dispatcher when the field is null, so assigning null restores
        /// the default behaviour rather than leaving callers with a null delegate.
        /// </summary>
        public Func<InteractDialogTypes,DialogSettings, object> InteractDialog
        {
            get
            {
                if (interactDialog == null)
                {
                    // Each dialog type casts settings to its matching settings class, so passing
                    // the wrong settings type throws InvalidCastException. Unlisted types return
                    // null.
                    interactDialog = new Func<InteractDialogTypes,DialogSettings, object>((type, settings) =>
                    {
                        //Default Behaviour
                        switch (type)
                        {
                            case InteractDialogTypes.Message:
                                return DialogService.ShowMessage((DialogMessageSettings)settings);
                            case InteractDialogTypes.NonModalMessage:
                                return DialogService.NonModalShowMessage((DialogMessageSettings)settings);
                            case InteractDialogTypes.Input:
                                return DialogService.RequestInput((DialogInputSettings)settings);
                            case InteractDialogTypes.InputInteger:
                                return DialogService.RequestInteger((DialogInputIntegerSettings)settings);
                            case InteractDialogTypes.SaveFile:
                                return DialogService.SaveFile((DialogFileSettings)settings);
                            case InteractDialogTypes.BrowseFile:
                                return DialogService.BrowseFile((DialogFileSettings)settings);
                            default:
                                return null;
                        }
                    });
                }
                return interactDialog;
            }
            set { interactDialog = value; }
        }

        #endregion

        /// <summary>
        /// A device family id of zero marks the simulator. It reads Master directly, so it needs a
        /// master assigned by a connection attempt.
        /// </summary>
        public bool IsSimulator => Master.DeviceID.DevFamilyId == 0;

        #region Target Properties

        public override string Type => "RuntimeTarget";

        /// <summary>
        /// A new array is built on each read; derived targets may override the list of offered
        /// transports.
        /// </summary>
        public virtual CommMasterTypes.CommTypes[] AvailableCommunicationTypes
            => new CommMasterTypes.CommTypes[] {
                CommMasterTypes.CommTypes.SSCP,
                CommMasterTypes.CommTypes.SerialModbus,
                CommMasterTypes.CommTypes.BluetoothLe
            };

        /// <summary>
        /// Queries the serial service on every read; CmdUpdateAvailableComPorts raises a change
        /// notification so bound lists read it again.
        /// </summary>
        public string[] AvailableComPorts => IoC.Instance.Resolve<ISerialService>().GetAvailablePorts();

        public CommMasterTypes.CommTypes CommunicationType
        {
            get => communicationType;
            set => SetProperty(ref communicationType, value);
        }

        /// <summary>
        /// Sentinel entry: selecting it in the host list starts discovery, and the HostIP and
        /// HostItem setters never store it.
        /// </summary>
        public const string DetectString = "Detect ...";
        /// <summary>
        /// Shared list shown before any scan and after a scan that finds nothing. It holds only the
        /// sentinel, so choosing from it starts a scan.
        /// </summary>
        private static readonly string[] EmptyDetectedDevices = new[] { DetectString };
        

        /// <summary>
        /// Entries are "Name (IP)" strings produced by DetectDevices, followed by the sentinel.
        /// </summary>
        public IEnumerable<string> DetectedDevices
        {
            get => detectedDevices;
            set => SetProperty(ref detectedDevices, value);
        }
        private IEnumerable<string> detectedDevices = EmptyDetectedDevices;

        /// <summary>
        /// Silently ignores null, empty and any value starting with the sentinel, so hostIP stays
        /// non-null once Reset has run. A stored value is copied to HostItem as well. Values may
        /// carry a display name, e.g. "Unit (myhost)"; ConnectToRuntime extracts the part in
        /// parentheses.
        /// </summary>
        public string HostIP
        {
            get => this.hostIP;
            set
            {
                if (!string.IsNullOrEmpty(value) && !value.StartsWith(DetectString))
                {
                    SetProperty(ref this.hostIP, value, nameof(this.HostIP));
                    this.HostItem = value;
                }
            }
        }

        /// <summary>
        /// Selected entry of the host list. Choosing the sentinel runs DetectDevices and keeps the
        /// old value. Other values are trimmed, e.g. " myhost " becomes "myhost", and empty results
        /// are ignored.
        /// </summary>
        public string HostItem
        {
            get => this.hostItem;
            set
            {
                if (value == DetectString)
                {
                    this.DetectDevices();
                    return;
                }

                value = value?.Trim();

                if (string.IsNullOrEmpty(value))
                    return;

                SetProperty(ref this.hostItem, value);
            }
        }

        /// <summary>
        /// CheckConnectionParameters rejects zero or negative values for SSCP connections.
        /// </summary>
        public int HostPort
        {
            get => hostPort;
            set => SetProperty(ref hostPort, value);
        }

        public bool IsLocalhost => (string.Compare(HostIP, DefaultHostName, true) == 0)
                                    || (HostIP.Contains("127.0.0.1"));

        public CommMasterTypes.Baudrates SerialBaudrate
        {
            get => serialBaudrate;
            set => SetProperty(ref serialBaudrate, value);
        }

        public string SerialCOMPort
        {
            get => serialCOMPort;
            set => SetProperty(ref serialCOMPort, value);
        }

        /// <summary>
        /// Empty when no port is present; each read queries the serial service up to twice.
        /// </summary>
        public string FirstAvailableSerialCOMPort => AvailableComPorts.Length > 0 ? AvailableComPorts[0] : string.Empty;

        public CommMasterTypes.Bits SerialDataBits
        {
            get => serialDataBits;
            set => SetProperty(ref serialDataBits, value);
        }

        /// <summary>
        /// Values above 248 are stored as 248, e.g. 250 becomes 248. Zero is stored here but
        /// rejected later by CheckConnectionParameters for serial Modbus.
        /// </summary>
        public byte SerialModbusNode
        {
            get => serialModbusNode;
            set
            {
                if (value > 248) value = 248;
                SetProperty(ref serialModbusNode, value);
            }
        }

        public Parity SerialParity
        {
            get => serialParity;
            set => SetProperty(ref serialParity, value);
        }

        public StopBits SerialStopBits
        {
            get => serialStopBits;
            set => SetProperty(ref serialStopBits, value);
        }

        /// <summary>
        /// Copied together with BluetoothDevice into the master's BLE configuration on each
        /// connection attempt; neither is saved to XML.
        /// </summary>
        public Guid BluetoothDeviceGuid
        {
            get => bluetoothDeviceGuid;
            set => SetProperty(ref bluetoothDeviceGuid, value);
        }

        public IDevice BluetoothDevice
        {
            get => bluetoothDevice;
            set => SetProperty(ref bluetoothDevice, value);
        }

        /// <summary>
        /// Each version setter also notifies its "v." formatted twin, so bound labels refresh
        /// together.
        /// </summary>
        public string DevBootVer
        {
            get => devBootVer;
            protected set
            {
                SetProperty(ref devBootVer, value);
                OnPropertyChanged(nameof(DevFormattedBootVer));
            }
        }

        /// <summary>
        /// True while the file named by Constants.AllowUnknownDevices exists. It is checked on each
        /// read; while it holds, UpdateDevInfo keeps connections to models TargetsInfoManager has
        /// no description for.
        /// </summary>
        public bool AllowUnknownDevice => System.IO.File.Exists(Constants.AllowUnknownDevices);

        /// <summary>
        /// Prefixes "v.", so before any device info is read it yields just "v.".
        /// </summary>
        public string DevFormattedBootVer => "v." + devBootVer;

        public string DevFamily
        {
            get => devFamily;
            protected set => SetProperty(ref devFamily, value);
        }

        public string DevFwVer
        {
            get => devFwVer;
            protected set
            {
                SetProperty(ref devFwVer, value);
                OnPropertyChanged(nameof(DevFormattedFwVer));
            }
        }

        public string DevFormattedFwVer => "v." + devFwVer;

        public string DevModel
        {
            get => devModel;
            protected set => SetProperty(ref devModel, value);
        }

        public object DevMoreInfo
        {
            get => devMoreInfo;
            protected set => SetProperty(ref devMoreInfo, value);
        }

        public string DevOsVer
        {
            get => devOsVer;
            protected set
            {
                SetProperty(ref devOsVer, value);
                OnPropertyChanged(nameof(DevFormattedOsVer));
            }
        }

        public string DevFormattedOsVer => "v." + devOsVer;

        public string DevSize
        {
            get => devSize;
            protected set => SetProperty(ref devSize, value);
        }

        public string DevUniqueID
        {
            get => devUniqueID;
            protected set => SetProperty(ref devUniqueID, value);
        }

        /// <summary>
        /// Each CRC shows "N/A" when offline or when the status flags lack that CRC kind; otherwise
        /// it shows eight upper-case hex digits, e.g. 0x1A2B gives "0x00001A2B".
        /// UpdatePropertyChanged raises their change notifications after connection attempts and
        /// downloads.
        /// </summary>
        public string StcGeometry => OnLine && Master.CommissioningCrcInfo.Status.HasFlag(CommMasterTypes.CommissioningCrcInfo.CrcTypes.Liveview) ? $"0x{Master.CommissioningCrcInfo.StcGeometry:X8}" : "N/A";
        public string ProfilesCrc => OnLine && Master.CommissioningCrcInfo.Status.HasFlag(CommMasterTypes.CommissioningCrcInfo.CrcTypes.Profiles) ? $"0x{Master.CommissioningCrcInfo.ProfilesCrc:X8}" : "N/A";
        public string DescriptionsCrc => OnLine && Master.CommissioningCrcInfo.Status.HasFlag(CommMasterTypes.CommissioningCrcInfo.CrcTypes.Descriptions) ? $"0x{Master.CommissioningCrcInfo.DescriptionsCrc:X8}" : "N/A";
        public string BinConfigsCrc => OnLine && Master.CommissioningCrcInfo.Status.HasFlag(CommMasterTypes.CommissioningCrcInfo.CrcTypes.BinaryParameters) ? $"0x{Master.CommissioningCrcInfo.BinConfigsCrc:X8}" : "N/A";
        public string TextConfigsCrc => OnLine && Master.CommissioningCrcInfo.Status.HasFlag(CommMasterTypes.CommissioningCrcInfo.CrcTypes.TextParameters) ? $"0x{Master.CommissioningCrcInfo.TextConfigsCrc:X8}" : "N/A";
        /// <summary>
        /// Integer division truncates the KiB part, e.g. 2500 bytes shows "2500 Bytes (2 KiB)". A
        /// zero size shows "N/A".
        /// </summary>
        public string ContainerSize => OnLine && Master.ContainerInfo.Size > 0 ? $"{Master.ContainerInfo.Size} Bytes ({Master.ContainerInfo.Size / 1024} KiB)" : "N/A";
        public string ContainerCrc => OnLine && Master.ContainerInfo.Size > 0 ? $"0x{Master.ContainerInfo.Crc:X8}" : "N/A";
        /// <summary>
        /// Queries the master on every read, online or not, so it needs Master assigned. Shows
        /// "N/A" when no signature object comes back.
        /// </summary>
        public string ContainerSignature
        {
            get
            {
                string info = "";
                Master.GetRTOption(CommMasterTypes.RTOptions.Signature, out object result);
                if (result != null)
                    info = Constants.GetSignatureName(((CommMasterTypes.SignatureInfo)result).SignatureString);
                else
                    info = "N/A";
                return info;
            }

        }
        /// <summary>
        /// Set at the start of a connection attempt and left true while connected. Any later
        /// attempt returns false at once until Disconnect or a failure path clears it.
        /// </summary>
        public bool ConnectionRequest
        {
            get => connectionRequest;
            set => SetProperty(ref connectionRequest, value);
        }

        /// <summary>
        /// Created once, on first read. It only raises a change on AvailableComPorts, so bindings
        /// query the serial service again.
        /// </summary>
        public ICommand CmdUpdateAvailableComPorts => cmdUpdateAvailableComPorts ?? (cmdUpdateAvailableComPorts = new DelegateCommand(() =>
        {
            OnPropertyChanged(nameof(AvailableComPorts));
        }));

        #endregion

        #region Target Methods

        /// <summary>
        /// Compares the file's embedded requirements with the connected device and returns false on
        /// any mismatch; severe tells the caller whether continuing is possible. A missing master
        /// is severe with empty text, and a simulator always passes. Each failed check adds a line
        /// to result; with askToContinue the failures are not severe. Only a file longer than the
        /// target's ROM size returns at once, as severe, with its own text.
        /// </summary>
        public bool CheckDeviceCompatibility(string fileName, out bool severe, out string result, bool askToContinue = false)
        {
            severe = false;
            result = string.Empty;
            if (Master == null)
            {
                severe = true;
                return false;
            }
            if (IsSimulator)
                return true;

            // Size limits for the connected model come from TargetsInfoManager, keyed by the
            // device's model id. Both the block-size check and the ROM length check use them.
            ApplicationSizesInfo targetSizesInfo = new ApplicationSizesInfo(TargetsInfoManager.GetTargetInfo((int)Master.DeviceID.DevModelId));
            bool requirementOk = true;
            CCFileManager manager = new CCFileManager();
            List<string> failureList = new List<string>();
            manager.Init();
            manager.ReadFile(fileName);
            CCBlock block;

            #region Application signature

            // The device signature is compared case-insensitively with the file's project id in
            // Guid "N" format (32 hex digits, no hyphens), so a device signed for another project
            // fails this check.
            block = manager.GetBlock(953, 9);
            if (block != null)
            {
                BinaryAppInfo fileAppinfo = new BinaryAppInfo(block.Data);
                if (Master.GetRTOption(CommMasterTypes.RTOptions.Signature, out object result1).IsNullOrEmpty())
                {
                    CommMasterTypes.SignatureInfo signature = (CommMasterTypes.SignatureInfo)result1;
                    if (string.Compare(signature.SignatureString, fileAppinfo.ProjectId.ToString("N"), true) != 0)
                    {
                        severe = !askToContinue;
                        failureList.Add(string.Format(TargetingStrings.DeviceHasSignature, Constants.GetSignatureName(signature.SignatureString)));
                        requirementOk = false;
                    }
                }
            }

            #endregion

            #region Minimum Bootloader Version Requested

            // The bootloader counted here is the device's current one, unless the file also
            // carries block 176, whose version then replaces it. That value must reach the minimum
            // stated in the file.
            block = manager.GetBlock(958, 2);
            if (block != null)
            {
                VersionInfo fileRequestedBootloaderInfo = new VersionInfo(block.Data);
                uint fileRequestedBootloader = Master.DeviceVer.Bootloader;
                block = manager.GetBlock(176);
                if (block != null) fileRequestedBootloader = (uint)new BinaryFileInfo(block.Data).Version;
                if (fileRequestedBootloader < fileRequestedBootloaderInfo.IntegerVersion)
                {
                    severe = !askToContinue;
                    failureList.Add(string.Format(TargetingStrings.DeviceBootloaderNeeded, CommMasterTypes.DevVer.Format(fileRequestedBootloader), fileRequestedBootloaderInfo));
                    requirementOk = false;
                }
            }

            #endregion

            #region Minimum Firmware Version Requested

            // Same rule for firmware, with block 5 as the override. For example, a device below
            // the minimum still passes if the file brings block 5 with a version at or above it.
            block = manager.GetBlock(958, 1);
            if (block != null)
            {
                VersionInfo fileRequestedFirmwareInfo = new VersionInfo(block.Data);
                uint fileRequestedFirmware = Master.DeviceVer.Firmware;
                block = manager.GetBlock(5);
                if (block != null) fileRequestedFirmware = (uint)new BinaryFileInfo(block.Data).Version;
                if (fileRequestedFirmware < fileRequestedFirmwareInfo.IntegerVersion)
                {
                    severe = !askToContinue;
                    failureList.Add(string.Format(TargetingStrings.DeviceFirmwareNeeded, CommMasterTypes.DevVer.Format(fileRequestedFirmware), fileRequestedFirmwareInfo));
                    requirementOk = false;
                }
            }

            #endregion

            #region Application Sizes in CCF

            // GreaterThan returns true when the file's sizes exceed the target's limits and gives
            // its description in res.
            block = manager.GetBlock(957, 1);
            if (block != null)
            {
                ApplicationSizesInfo fileSizesInfo = new ApplicationSizesInfo(block.Data);
                string res = "";
                if (fileSizesInfo.GreaterThan(targetSizesInfo, out res))
                {
                    if (askToContinue)
                    {
                        severe = false;
                        failureList.Add(res);
                    }
                    else
                    {
                        severe = true;
                        failureList.Add(TargetingStrings.TargetNotSuitable);
                    }
                    requirementOk = false;
                }
            }

            #endregion

            #region Bin File Sizes in BIN

            // Compares the raw file length with the target's Rom value; failing here overrides
            // every earlier outcome and text.
            if ((new System.IO.FileInfo(fileName)).Length > targetSizesInfo.Rom)
            {
                result = TargetingStrings.FileSizeExceedsDeviceMemory;
                severe = true;
                return false;
            }

            #endregion

            // With askToContinue, the continue prompt is appended even when every check passed;
            // FullDownload only shows result after a false return.
            if (askToContinue)
                failureList.Add(TargetingStrings.Continueanyway);
            result = string.Join(Environment.NewLine, failureList.ToArray());
            return requirementOk;
        }
        
        /// <summary>
        /// Connects to the target
        /// </summary>
        /// <param name="retries">Number retries</param>
        /// <param name="hideUI">Whether any User Interface should appear</param>
        public void Connect(int retries, bool hideUI = true)
        {
            // Makes up to retries attempts, e.g. 3 gives attempts 1 to 3 and stops before a
            // fourth; 0 or less makes none. A target that is already connected fails every attempt
            // at once, because ConnectionRequest is still set.
            int connectionAttempt = 0;

            // Save the current status
            var oldFlag = HideUserInterface;
            // Dialogs are silenced during the attempts by default, and the previous flag is put
            // back afterwards. Putting back false rebuilds the default dialog dispatcher, dropping
            // any custom delegate.
            HideUserInterface = hideUI;

            while (true)
            {
                ++connectionAttempt;

                if (connectionAttempt > retries)
                {
                    LoggerService.Info("Failed to connect to target");
                    break;
                }

                // Try to connect
                if (Connect(null, ""))
                {
                    break;
                }
                else
                {
                    LoggerService.Info($"Failed to connect to target(attempt {connectionAttempt}/ {retries})");
                }
            }

            // Restore the flag
            HideUserInterface = oldFlag;
        }
        /// <summary>
        /// Performs the downlaod of the application in the target.
        /// </summary>
        /// <param name="binaryData">File</param>
        /// <param name="operation">Operation</param>
        /// <param name="onWarning">Warning</param>
        /// <param name="onProcess">On Process</param>
        /// <returns>String</returns>
        public string FullDownloadSmart(byte[] binaryData, LoadingOperation operation = null, Action<string> onWarning = null, CommMasterTypes.OnDownloadProcessDelegate onProcess = null)
        {
            // SmartDownloader receives FullDownload as its download routine. Any exception
            // disconnects the target and is turned into a message string instead of propagating.
            // The finally block refreshes device details only while OnLine holds, which
            // OnDisconnect clears, so after that Disconnect the refresh is skipped unless the lock
            // was busy.
            try
            {
                // Configure the downloader
                var downloader = new SmartDownloader(binaryData, this, FullDownload);

                // Process the download
                return downloader.SmartDownload(operation, onProcess, onWarning);
            }
            catch (Exception e)
            {
                // Make sure the target is disconnected
                Disconnect();

                return "Unexpected exception during Smart Download: " + e.Message;
            }
            finally
            {
                // After the download if the target is online update the informations
                if (OnLine)
                    UpdateDevInfo();
            }
        }

        /// <summary>
        /// Reads the whole file into memory and delegates to the byte-array overload.
        /// </summary>
        public string FullDownloadSmart(string filename, LoadingOperation operation = null, Action<string> onWarning = null, CommMasterTypes.OnDownloadProcessDelegate onProcess = null)
        {
            return FullDownloadSmart(System.IO.File.ReadAllBytes(filename), operation, onWarning, onProcess);
        }

        /// <summary>
        /// Performs the download of the application in the target.
        /// </summary>
        /// <param name="fileName">File</param>
        /// <param name="operation">Operation</param>
        /// <param name="onProcess">On Process</param>
        /// <param name="downloadPackageName">Download Package Name</param>
        /// <param name="doNotLoadApp">Do Not Load App</param>
        /// <param name="askToContinue">Whether to ask to continue.</param>
        /// <returns>String</returns>
        public virtual string FullDownload(string fileName,
                                            LoadingOperation operation = null,
                                            CommMasterTypes.OnDownloadProcessDelegate onProcess = null,
                                            string downloadPackageName = null,
                                            bool doNotLoadApp = false,
                                            bool askToContinue = false)
        {
            // A non-severe failure asks Yes/No, and a null answer, as the hidden UI gives, counts
            // as No. Either refusal returns the compatibility text without downloading anything.
            if (!CheckDeviceCompatibility(fileName, out bool severe, out string result, askToContinue))
            {
                if (severe)
                {
                    DialogMessageSettings severeSettings = new DialogMessageSettings(result,
                                                                     TargetingStrings.DevNotCompatibleTitle,
                                                                     DialogMessageType.Exclamation,
                                                                     DialogButton.OK);
                    InteractDialog(InteractDialogTypes.Message, severeSettings);
                    return result;
                }
                else
                {
                    DialogMessageSettings messageSettings = new DialogMessageSettings(result,
                                                                     TargetingStrings.DevNotCompatibleTitle,
                                                                     DialogMessageType.Warning,
                                                                     DialogButton.YesNo);
                    DialogResult? messageResult = InteractDialog(InteractDialogTypes.Message, messageSettings) as DialogResult?;
                    if (!messageResult.HasValue || messageResult == DialogResult.No)
                        return result;
                }
            }

            // Both texts are formatted with the abort and bypass labels that also serve as the
            // button captions below.
            string messageBypassAllowed = string.Format(TargetingStrings.DownloadPermissionWait, TargetingStrings.DownloadAbort, TargetingStrings.DownloadBypass);
            string messageBypassDenied = string.Format(TargetingStrings.DownloadPermissionDenied, TargetingStrings.DownloadAbort, TargetingStrings.DownloadBypass);

            // Starts at 1 so the initial PushState gets a non-zero value until a TotalSize event
            // reports the real size. The lambda captures it, so later Write events use that size.
            int fileSize = 1;
            IDialog bypassRequest = null;
            operation?.PushState(string.Format(TargetingStrings.FullDownloadDownloading_0, downloadPackageName), 0, fileSize);
            // Reset on ElectionRequested. The bypass dialog appears once an ElectionRequestedWait
            // arrives more than one second after the latest reset.
            DateTime startTime = DateTime.Now;
            // Every download event passes through this callback first. Returning true claims the
            // event, skips onProcess, and in OnFullDownload also skips OnFullDownloadProcess.
            // Cases that only break fall through to onProcess, whose answer is returned.
            result = OnFullDownload(fileName, info =>
            {
                switch (info.Status)
                {
                    case CommMasterTypes.DownloadStatus.Starting:
                        if (operation != null)
                            operation.Message = TargetingStrings.StopAllBackgroundCommunicationWithTarget;
                        break;
                    case CommMasterTypes.DownloadStatus.TotalSize:
                        fileSize = info.Amount;
                        break;
                    case CommMasterTypes.DownloadStatus.ElectionRequested:
                        startTime = DateTime.Now;
                        break;
                    case CommMasterTypes.DownloadStatus.ElectionRequestedWait:
                        // The dialog is shown at most once per wait. Going by the captions passed,
                        // Yes is the bypass button; choosing it closes the dialog and returns
                        // true. While the dialog is open and unanswered, the event falls through
                        // to onProcess.
                        if (bypassRequest == null && (DateTime.Now.Subtract(startTime).TotalSeconds > 1))
                        {
                            var bypassDialogSettings = new DialogMessageSettings(messageBypassAllowed, TargetingStrings.DownloadPermissionWaitTitle, DialogMessageType.Information, DialogButton.YesNo, null, TargetingStrings.DownloadBypass, TargetingStrings.DownloadAbort)
                            {
                                HasCloseButton = false
                            };
                            bypassRequest = InteractDialog(InteractDialogTypes.NonModalMessage, bypassDialogSettings) as IDialog; 
                            bypassRequest?.AppearForeground();
                        }

                        if(bypassRequest != null 
                            && bypassRequest.Result == DialogResult.Yes)
                        {
                            // Bypass desidered
                            bypassRequest.Disappear();
                            bypassRequest = null;
                            return true;
                        }
                        break;
                    // Permission was granted, so the pending bypass dialog is closed.
                    case CommMasterTypes.DownloadStatus.ElectionAccepted:
                        // Close the previous if any
                        if (bypassRequest != null)
                        {
                            bypassRequest.Disappear();
                            bypassRequest = null;
                        }
                        break;
                    // Permission was refused: the non-modal dialog is replaced by a modal one, and
                    // the user's choice is returned directly, true only for the bypass button. A
                    // hidden UI returns null, which gives false.
                    case CommMasterTypes.DownloadStatus.ElectionRefused:
                        // Close the previous if any
                        if (bypassRequest != null)
                        {
                            bypassRequest.Disappear();
                            bypassRequest = null;
                        }

                        // Open a new dialog but wait for completion
                        var l = new DialogMessageSettings(messageBypassDenied, TargetingStrings.DownloadPermissionDeniedTitle, DialogMessageType.Information, DialogButton.YesNo, null, TargetingStrings.DownloadBypass, TargetingStrings.DownloadAbort)
                        {
                            HasCloseButton = false
                        };
                        if (InteractDialog(InteractDialogTypes.Message, l) is DialogResult labelResponse && labelResponse == DialogResult.Yes)
                        {
                            // Bypass desidered
                            return true;
                        }
                        return false;
                    case CommMasterTypes.DownloadStatus.Labels:
                        if (operation != null) operation.Message = info.Message;
                        break;
                    case CommMasterTypes.DownloadStatus.Create:
                        if (operation != null) operation.Message = string.Format(TargetingStrings.FullDownloadDownloading_0, downloadPackageName);
                        break;
                    case CommMasterTypes.DownloadStatus.Write:
                        if (operation != null)
                        {
                            operation.Message = string.Format(TargetingStrings.FullDownloadDownloading_0, downloadPackageName);
                            // Both values are integer KiB, e.g. 5000 of 20000 bytes shows 4 of 19.
                            // Until TotalSize arrives, the maximum is 0.
                            operation.UpdateProgress(info.Amount / 1024, fileSize / 1024);
                        }
                        break;
                    case CommMasterTypes.DownloadStatus.Finalize:
                        if (operation != null) operation.Message = string.Format(TargetingStrings.FullDownloadDownloadingCompleted_0, downloadPackageName);
                        break;
                    case CommMasterTypes.DownloadStatus.Disconnected:
                        if (operation != null) operation.Message = TargetingStrings.SynchronizingWithTarget;
                        break;
                    // Returns true to abort when the bypass dialog was answered No, or when no
                    // dialog is open and the loading operation was cancelled. An open but
                    // unanswered dialog falls through.
                    case CommMasterTypes.DownloadStatus.Cancelled:
                        if(bypassRequest != null)
                        {
                            if (bypassRequest.Result == DialogResult.No)
                            {
                                // Abort desidered
                                bypassRequest.Disappear();
                                bypassRequest = null;
                                return true;
                            }
                        }
                        else if (operation != null && operation.IsCanceled)
                        {
                            // User asked to stop the process 
                            // So dialog is not handled
                            return true;
                        }
                        break;
                    // Shows the failure dialog but still lets onProcess see the event.
                    case CommMasterTypes.DownloadStatus.Failed:
                        DialogMessageSettings mdf = new DialogMessageSettings(string.Join(Environment.NewLine, new[] { TargetingStrings.FullDownloadFailedMsg, "", info.Message }),
                                                                    TargetingStrings.FullDownloadFailedTitle,
                                                                    DialogMessageType.Exclamation,
                                                                    DialogButton.OK);
                        InteractDialog(InteractDialogTypes.Message, mdf);
                        break;
                    default: break;
                }

                // Handled by default
                bool handled = false;

                // If user handled the process then return this value
                if (onProcess != null)
                    handled = onProcess(info);

                return handled;
            }, doNotLoadApp);

            // PopState balances the PushState above; the CRC and container properties are
            // re-announced after the download.
            operation?.PopState();
            UpdatePropertyChanged();

            return result;
        }

        /// <summary>
        /// Performs the dump from the target to a file.
        /// </summary>
        /// <param name="fileName">File</param>
        /// <returns>Task</returns>
        public Task DumpAsync(string fileName)
        {           
            // LoadingService runs the lambda. Its early exits return silently, so a failed version
            // read or upload shows only what RetrieveAppData itself reports.
            LoadingOperation operation = new LoadingOperation(TargetingStrings.DumpingTarget,
                                                              TargetingStrings.DumpingTarget_PleaseWait,
                                                              1000, -1);

            // The firmware, OS and boot versions read here are written into the dump below; an
            // error string ends the task.
            return LoadingService.ExecuteOperationAsync(operation, () => {
                // Retrieve Firmware version in order to perform some versioning checks
                if (!string.IsNullOrEmpty(Master.GetFwVer(out var version)))
                    return;

                // Download Application Block
                if (!RetrieveAppData(operation, out var bytes))
                    return;

                // Prepare smart application file
                CCFileManager man = new CCFileManager();

                // Clean the file
                man.Init();

                // Read from downloaded content
                man.ReadStream(new System.IO.MemoryStream(bytes)); 

                // Remove the matric blocks
                man.RemoveAnyBlock(5);
                // Blocks 5 and 176 are the codes CheckDeviceCompatibility reads override versions
                // from, so once they are removed, a dumped file is checked against the device's
                // current versions.
                man.RemoveAnyBlock(176);

                // Remove version blocks
                man.RemoveAnyBlock(6, 1);
                // Old 6/1 and 177/1 blocks are removed first, so each appears exactly once after
                // the AddBlock calls. The added blocks carry the versions read from the device, in
                // machine byte order.
                man.RemoveAnyBlock(177, 1);

                // Add version blocks
                man.AddBlock(new CCBlock(6, 1, BitConverter.GetBytes(version.OsVer)));
                man.AddBlock(new CCBlock(177, 1, BitConverter.GetBytes(version.BootVer)));

                // Specify the name of input file
                man.FileName = fileName;

                // Save the file
                if (string.IsNullOrEmpty(man.SaveFile()))
                {
                    // Show operation succesful dialog
                    DialogMessageSettings mr = new DialogMessageSettings(TargetingStrings.DumpOkMsg,
                                                            TargetingStrings.DumpOkTitle,
                                                            DialogMessageType.Success,
                                                            DialogButton.OK);
                    // An empty SaveFile result is treated as success.
                    InteractDialog(InteractDialogTypes.Message, mr);
                }
                else
                {
                    // Show operation Fail dialog
                    var mrf = new DialogMessageSettings(TargetingStrings.DumpFailMsg,
                                                        TargetingStrings.DumpFailTitle,
                                                        DialogMessageType.Exclamation,
                                                        DialogButton.OK);
                    InteractDialog(InteractDialogTypes.Message, mrf);
                }
            });
        }

        /// <summary>
        /// Returns the string the file cache gives for a compressed device block, or null on upload
        /// errors, uncompressed blocks, decompression failure or cancellation. The first upload
        /// passes 0 and 40 and yields the block's leading bytes, enough to parse the header. The
        /// cache name is built from the header, so an unchanged block is served without
        /// transferring its payload.
        /// </summary>
        public string GetOrUploadBlock(int code, int subcode, string extension, LoadingOperation operation = null)
        {
            if (!string.IsNullOrEmpty(Master.FullUpload(CommMasterTypes.UploadTypes.BlockDataCompressed, out byte[] block, () => { return false; }, (progress, total) => { }, code, subcode, 0, 40))
                || block == null || block.Length == 0)
                return null;

            // Try to parse the block
            CompressionHeader header = CompressionHeader.Parse(block);
            if(header == null)
            {
                // This is not a compressed block
                // Do not cache this
                return null;
            }

            // Initilize the cache
            string filename = $"{header.Guid.ToString()}#{BitConverter.ToString(BitConverter.GetBytes(header.SizePayload)).Replace("-", "")}#{BitConverter.ToString(BitConverter.GetBytes(header.CrcPayload)).Replace("-", "")}{(extension ?? ".cache")}";

            // The cache key joins the header Guid, the payload size and the payload CRC as hex of
            // their bytes in machine order, plus the extension (".cache" when null), e.g.
            // Guid#<size hex>#<crc hex>.cache. A changed size or CRC therefore gets a new entry.
            FileCacheManager cache = new FileCacheManager(PathUtils.Combine(PlatformService.ApplicationDataDirectory, "FileCache"), 30);
            
            // Try to retrieve the binary
            var result = cache.Retrieve(filename);
            // A non-empty result is a cache hit; the payload upload below runs only on a miss.
            if (!string.IsNullOrEmpty(result))
            {
                // Cache found
                return result;
            }
            else
            {
                // Because the FullUpload Procedure uploads only the header we need to complete
                // Create a default Loading Operation
                if (operation == null)
                    operation = new LoadingOperation("", "", 1000, -1);

                try
                {
                    // Progress and cancellation of the payload upload go to the operation, which
                    // is a blank one when the caller passed none. PopState in the finally block
                    // runs even on the early null returns.
                    operation.PushState();

                    // Upload the rest of the block
                    if (!string.IsNullOrEmpty(Master.FullUpload(CommMasterTypes.UploadTypes.BlockDataCompressed, out byte[] payloadBytes, () => { return operation.IsCanceled; }, (progress, total) => { operation.UpdateProgress(progress, total); }, code, subcode, 40)))
                        return null;

                    // Merge the payload
                    byte[] compressedBytes = new byte[block.Length + payloadBytes.Length];
                    // Header bytes come first, then the payload, rebuilding the complete
                    // compressed stream that Decompress expects.
                    block.CopyTo(compressedBytes, 0);
                    payloadBytes.CopyTo(compressedBytes, block.Length);

                    // Decompress
                    byte[] decompressed = CompressionHeader.Decompress(compressedBytes);

                    if (decompressed == null)
                        return null;

                    // Store the block to cache
                    result = cache.Store(filename, decompressed);
                }
                finally
                {
                    operation.PopState();
                }

                return result;
            }
        }

        /// <summary>
        /// Uploads the whole application image, showing progress as fractional KB, e.g. 1536 bytes
        /// shows 1.5. Returns true only when the master reports an empty error string.
        /// </summary>
        public bool RetrieveAppData(LoadingOperation operation, out byte[] bytes)
        {
            bytes = null;

            operation.PushState(TargetingStrings.UploadAppFromDevice_PleaseWait, 0, 1, true, "{0:0.#}/{1:0.#} KB");            
            var result = Master.FullUpload(CommMasterTypes.UploadTypes.Application, out bytes, () => { return operation.IsCanceled; },
                (progress, total) => 
                {                    
                    // Show amount of progress in kilobytes
                    operation.UpdateProgress(progress / 1024.0, total / 1024.0); 
                });

            operation.PopState();

            if (string.IsNullOrEmpty(result)) 
                return true;

            // A busy target returns false without a dialog; any other error is shown to the user.
            if (result != CommErr.GetErrDescr(Err.BUSYTARGETj4))
            {
                DialogMessageSettings md = new DialogMessageSettings(string.Format(TargetingStrings.Error_UploadingApp, result), TargetingStrings.CannotUploadBinaryFile, DialogMessageType.Exclamation, DialogButton.OK);
                InteractDialog(InteractDialogTypes.Message, md);
            }

            return false;
        }

        /// <summary>
        /// Uploads block 953/17 without progress or cancellation and parses it; binaryDeviceInfo is
        /// null whenever false is returned.
        /// </summary>
        public bool TryGetBinaryDeviceInfo(out BinaryDeviceInfo binaryDeviceInfo)
        {
            // Upload the Device Info
            if (!string.IsNullOrEmpty(Master.FullUpload(CommMasterTypes.UploadTypes.BlockDataCompressed, out var content, () => { return false; }, (progress, total) => { }, 953, 17)))
            {
                binaryDeviceInfo = null;
                return false;
            }

            binaryDeviceInfo = new BinaryDeviceInfo(content);
            return true;
        }
        
        /// <summary>
        /// operation must be non-null, because both callbacks dereference it. Returns the master's
        /// error text, which is null or empty on success.
        /// </summary>
        public string SnapshotUpload(int id, LoadingOperation operation, out byte[] content)
        {
            return Master.FullUpload(CommMasterTypes.UploadTypes.Snapshot, out content, () => { return operation.IsCanceled; }, (progress, total) => { operation.UpdateProgress(progress, total); }, id, 0);
        }

        /// <summary>
        /// Reads the device time and then the data logs the commissioning info describes, from the
        /// start of the device's log memory. deviceLogs is null whenever an error is returned.
        /// </summary>
        /// <param name="commissioningInfo">Commissioning info of the application in the device</param>
        /// <param name="cacheTimeStamp">Whether the logs cache the time stamp of their last record</param>
        /// <param name="timeStamp">If not 0, only records after this time stamp are read</param>
        /// <param name="operation">Operation showing the progress, or null</param>
        /// <param name="deviceLogs">The logs read</param>
        /// <returns>Error message, null or empty on success</returns>
        public string RetrieveLogs(CommissioningInfo commissioningInfo, bool cacheTimeStamp, uint timeStamp, LoadingOperation operation, out DeviceLogs deviceLogs)
        {
            deviceLogs = null;

            string error = Master.GetRTOption(CommMasterTypes.RTOptions.TimeUTC, out object deviceTime);
            if (!string.IsNullOrEmpty(error))
                return error;

            DeviceLogs logs = new DeviceLogs(commissioningInfo, (DateTime)deviceTime);
            error = logs.RetrieveLogs(Master.GetDataLog, 0, cacheTimeStamp, timeStamp, operation);
            if (!string.IsNullOrEmpty(error))
                return error;

            deviceLogs = logs;
            return null;
        }

        /// <summary>
        /// Whether the device holds log records newer than those already read (false if its time or logs can't be read).
        /// </summary>
        /// <param name="commissioningInfo">Commissioning info of the application in the device</param>
        public bool CheckForLogUpdates(CommissioningInfo commissioningInfo)
        {
            if (!string.IsNullOrEmpty(Master.GetRTOption(CommMasterTypes.RTOptions.TimeUTC, out object deviceTime)))
                return false;

            return new DeviceLogs(commissioningInfo, (DateTime)deviceTime).CheckForNewLogs(Master.GetDataLog, 0, out _);
        }

        #endregion

        #region Target Service Methods

        /// <summary>
        /// Null-safe before the first connection; OnFullDownload calls it before each download.
        /// </summary>
        public void ClearMonitoring()
        {
            Memory?.ClearReadSections();
        }

        /// <summary>
        /// Connects to Runtime
        /// </summary>
        /// <param name="channel">COMMSOCK</param>
        /// <param name="password">Connection Password</param>
        /// <returns>True if connected, otherwise False</returns>
        public override bool Connect(ICommChannel channel = null, string password = "")
        {
            return ConnectToRuntime(channel, password);
        }

        /// <summary>
        /// Disconnects from VM.
        /// </summary>
        /// <returns>True if disconnected, otherwise False</returns>
        public override bool Disconnect()
        {
            // Cleared first and unconditionally, so a new connection attempt is allowed even when
            // the lock below is busy and nothing is torn down.
            ConnectionRequest = false;

            // TryEnter does not block. Monitor is re-entrant, so a Disconnect reached again on the
            // same thread while inside enters rather than returning false.
            if (Monitor.TryEnter(disconnectLock))
            {
                try
                {
                    OnDisconnect();
                    UpdateStatus(true, false);
                }
                finally
                {
                    Monitor.Exit(disconnectLock);
                }
                // True means this call performed the teardown; false means another thread held the
                // lock.
                return true;
            }

            return false;
        }

        public override void LoadFromXml(XElement element)
        {
            base.LoadFromXml(element);
            
            // Setter rules still apply to loaded values: an empty or sentinel hostname leaves
            // HostIP as it was, and a node above 248 is clamped.
            CommunicationType = element.ElementValue(XmlTag_CommunicationType, CommMasterTypes.CommTypes.SSCP);
            HostIP = element.ElementValue(XmlTag_HostName, DefaultHostName);
            HostPort = element.ElementValue(XmlTag_HostPort, DefaultHostPort);
            SerialCOMPort = element.ElementValue(XmlTag_SerialComPort, string.Empty);
            SerialBaudrate = element.ElementValue(XmlTag_SerialBaudrate, CommMasterTypes.Baudrates.RATE_115200);
            SerialDataBits = element.ElementValue(XmlTag_SerialDataBits, CommMasterTypes.Bits.BITS_8);
            SerialParity = element.ElementValue(XmlTag_SerialParity, Parity.None);
            SerialStopBits = element.ElementValue(XmlTag_SerialStopBits, StopBits.One);
            SerialModbusNode = element.ElementValue(XmlTag_SerialModbusNode, DefaultSerialModbusNode);
            Encryption = element.ElementValue(XmlTag_EncryptionMode, CommMasterTypes.EncryptionType.Plain);
            PasswordBinary = element.ElementValue(XmlTag_EncryptionPassword, string.Empty);
        }

        public override void Reset()
        {
            // CommunicationType and Encryption are left unchanged, and SerialCOMPort keeps its
            // value when no port is found.
            HostIP = DefaultHostName;
            HostPort = DefaultHostPort;
            SerialModbusNode = DefaultSerialModbusNode;
            SerialBaudrate = DefaultSerialBaudrate;
            SerialDataBits = DefaultSerialDataBits;
            SerialParity = DefaultSerialParity;
            SerialStopBits = DefaultSerialStopBits;
            // Let the user to choose one
            string[] ports = IoC.Instance.Resolve<ISerialService>().GetAvailablePorts();
            if (ports.Length > 0)
            {
                // By default selects the first available
                SerialCOMPort = ports[0];
            }
        }

        public override XElement SaveToXml()
        {
            // Null strings are written as empty elements. BluetoothDeviceGuid, PasswordConnection
            // and MaxTransmissionBufferSize are not saved.
            XElement element = base.SaveToXml();
            element.Add(new XElement(XmlTag_CommunicationType, CommunicationType));
            element.Add(new XElement(XmlTag_HostName, HostIP ?? string.Empty));
            element.Add(new XElement(XmlTag_HostPort, HostPort));
            element.Add(new XElement(XmlTag_SerialComPort, SerialCOMPort ?? string.Empty));
            element.Add(new XElement(XmlTag_SerialBaudrate, SerialBaudrate));
            element.Add(new XElement(XmlTag_SerialDataBits, SerialDataBits));
            element.Add(new XElement(XmlTag_SerialParity, SerialParity));
            element.Add(new XElement(XmlTag_SerialStopBits, SerialStopBits));
            element.Add(new XElement(XmlTag_SerialModbusNode, SerialModbusNode));
            element.Add(new XElement(XmlTag_EncryptionMode, Encryption));
            element.Add(new XElement(XmlTag_EncryptionPassword, PasswordBinary ?? string.Empty));
            return element;
        }
        
        /// <summary>
        /// Synchronizes Online the Project with the target
        /// </summary>
        public override void Synchronize()
        {
            // SyncRoot serializes synchronizations; the Before and After messages bracket
            // OnSynchronize while the lock is held.
            lock (SyncRoot)
            {
                Messenger.Instance.Send(new TargetMessage(TargetOperation.BeforeTargetUpdate, this));
                OnSynchronize();
                Messenger.Instance.Send(new TargetMessage(TargetOperation.AfterTargetUpdate, this));
            }
        }

        #endregion

        protected virtual CommMasterTypes.ControllerFeatures GetControllerFeatures()
        {
            // ConnectToRuntime assigns these to each new master before connecting; overrides can
            // add or remove features.
            return CommMasterTypes.ControllerFeatures.RuntimeAttachment | CommMasterTypes.ControllerFeatures.TargetDumpSupport |
                   CommMasterTypes.ControllerFeatures.CustomSnapshotSupport | CommMasterTypes.ControllerFeatures.CurrentInstancesDowload |
                   CommMasterTypes.ControllerFeatures.MatrixInfoRetrieval;
        }

        protected void OnConnect()
        {
            // OnLine must be true before Synchronize so that OnSynchronize reads the segment
            // addresses. Memory was created by ConnectToMaster.
            OnLine = true;
            OnLineSnapshot = CommunicationType == CommMasterTypes.CommTypes.LocalSnapshot;
            Synchronize();
            Memory.ActiveMonitoring();
            // UpdateDevInfo may itself disconnect an unknown device; the Connection message is
            // still sent afterwards.
            UpdateDevInfo();

            // Notify everyone that we are online with the target
            var connectedMessage = new TargetMessage(TargetOperation.Connection, this);
            // Any receiver can set CancelOperation to make this method disconnect again right
            // away.
            Messenger.Instance.Send(connectedMessage);

            // Cancel operation
            if(connectedMessage.CancelOperation)
            {
                // Disconnect from the target since a component was unable
                // to setup the communication with the target correctly
                Disconnect();
            }
        }

        protected virtual void OnDisconnect()
        {
            // Listeners hear BeforeDisconnection while still online, then monitoring stops. The
            // handlers are removed before Master.Disconnect, so OnConnectionLost cannot call
            // Disconnect again during teardown. Master is kept, so members that read it still work
            // offline.
            Messenger.Instance.Send(new TargetMessage(TargetOperation.BeforeDisconnection, this));

            Memory?.DeactiveMonitoring();
            if (Master != null)
            {
                Master.OnConnection -= OnConnection;
                Master.OnConnectionLost -= OnConnectionLost;
                Master.OnConnectionAlive -= OnConnectionAlive;
                Master.OnConnectionClose -= OnConnectionClose;
                Master.Disconnect();
            }

            // Synchronize runs with OnLine false, so the segment addresses are left as last read.
            OnLine = false;
            OnLineSnapshot = false;
            Synchronize();
            Messenger.Instance.Send(new TargetMessage(TargetOperation.AfterDisconnection, this));
        }

        protected virtual string OnFullDownload(string fileName, CommMasterTypes.OnDownloadProcessDelegate FullDownloadProcess, bool doNotLoadApp = false)
        {
            Messenger.Instance.Send(new TargetMessage(TargetOperation.BeforeFullDownload, this));

            ClearMonitoring();

            // The caller's callback is asked first, and OnFullDownloadProcess only sees events it
            // leaves unclaimed. For example, FullDownload's callback returns false for Starting,
            // which then pauses monitoring here.
            CommMasterTypes.FullDownloadSettings settings = new CommMasterTypes.FullDownloadSettings(fileName)
            {
                DownloadProcess = info =>
                {
                    bool result = false;

                    if (FullDownloadProcess != null)
                        result = FullDownloadProcess(info);

                    // Let the target handle the request
                    if (!result)
                        result = OnFullDownloadProcess(info, fileName);

                    return result;
                },
                Encryption = (Master.DeviceFlags & CommMasterTypes.DevFlags.FTIF_DEVICE_ACTIVE_SECURITY) == CommMasterTypes.DevFlags.FTIF_DEVICE_ACTIVE_SECURITY? Encryption : CommMasterTypes.EncryptionType.Plain,
                DoNotLoadApp = doNotLoadApp,
                Password = PasswordBinary
            };

            // Encryption is sent only when the device flags include active security, otherwise
            // Plain; the password is PasswordBinary either way.
            string result = Master.FullDownloadProcedure(settings);

            // AfterFullDownload is sent whatever the result string says.
            Messenger.Instance.Send(new TargetMessage(TargetOperation.AfterFullDownload, this));

            return result;
        }
        
        /// <summary>
        /// Always returns false, so it never claims an event. Starting pauses monitoring, and
        /// ShutdownCompleted resynchronizes and resumes it.
        /// </summary>
        protected virtual bool OnFullDownloadProcess(CommMasterTypes.DownloadProcessInfo info, string fileName)
        {
            switch (info.Status)
            {
                case CommMasterTypes.DownloadStatus.Starting:
                    Memory.DeactiveMonitoring();
                    break;
                case CommMasterTypes.DownloadStatus.ShutdownCompleted:
                    Synchronize();
                    Memory.ActiveMonitoring();
                    break;
                case CommMasterTypes.DownloadStatus.Disconnecting:
                    break;
            }

            return false;
        }

        protected virtual void OnSynchronize()
        {
            UpdateStatus(true, false);

            // An error from UpdateSegmentAddress leaves the previous addresses in place.
            if (OnLine)
            {
                // Update runtime segment address
                UpdateSegmentAddress();
            }
        }

        /// <summary>
        /// Connects to Master and redirects its event handlers
        /// </summary>
        /// <param name="master"></param>
        /// <returns>True if connected with success, otherwise false</returns>
        protected bool ConnectToMaster(ICommMaster master, string password = "")
        {
            // Handlers are attached and Master is assigned before connecting, so events raised
            // during Connect already reach this target and any failure path can unsubscribe them
            // through Disconnect.
            Master = master;
            Master.OnConnection += OnConnection;
            Master.OnConnectionLost += OnConnectionLost;
            Master.OnConnectionAlive += OnConnectionAlive;
            Master.OnConnectionClose += OnConnectionClose;
            Memory = new CommMemory(master);
            string error = "";

            // The first try always uses an empty password. The password parameter is only used for
            // the retry after the device signals FTIF_PASSWORD_INSERTED.
            string conn_error = Master.Connect(out error, string.Empty, maxTransmissionBufferSize: this.MaxTransmissionBufferSize);
            ConnectionError = conn_error;
            ConnectionWarning = error;
            if (!string.IsNullOrEmpty(conn_error))
            {
                // A simulation-check error disconnects without any dialog.
                if (conn_error == CommErr.GetErrDescr(Err.E_SIMULATION_CHECK))
                {
                    Disconnect();
                    return false;
                }

                // With no password supplied, the user is asked. A hidden UI returns null, and the
                // attempt ends disconnected.
                if ((Master.DeviceFlags & CommMasterTypes.DevFlags.FTIF_PASSWORD_INSERTED) == CommMasterTypes.DevFlags.FTIF_PASSWORD_INSERTED)
                {
                    //Password inserted, but the connection is not complete -> Request insertion of password manually                   
                    if (string.IsNullOrEmpty(password))
                    {
                        DialogInputSettings messageSettings = new DialogInputSettings(ComponentsStrings.RequestPasswordInsert, ComponentsStrings.PasswordRequest, DialogInputType.Password);
                        password = InteractDialog(InteractDialogTypes.Input, messageSettings) as string;
                    }

                    if (string.IsNullOrEmpty(password))
                    {
                        Disconnect();
                        return false;
                    }

                    PasswordConnection = password;

                    conn_error = Master.Connect(out error, password, maxTransmissionBufferSize: this.MaxTransmissionBufferSize);
                    ConnectionError = conn_error;
                    ConnectionWarning = error;
                }
            }

            // Covers both the first failure and a failed password retry. It disconnects, sets and
            // then clears the status bar, and shows the error; the header names the target, or for
            // a local snapshot repeats the error.
            if (!string.IsNullOrEmpty(conn_error))
            {
                Disconnect();
                Messenger.Instance.Send(new StatusMessage(TargetingStrings.ConnectionFailed, true, false));

                string headerMsg = CommunicationType != CommMasterTypes.CommTypes.LocalSnapshot ? 
                    string.Format(TargetingStrings.UnableToConnectToTarget, Name)
                    : string.Format(TargetingStrings.ConnectionToSnapshotFailed, conn_error);
                
                DialogMessageSettings ms = new DialogMessageSettings(conn_error, 
                                                        headerMsg, 
                                                        DialogMessageType.Exclamation,
                                                        DialogButton.OK);
                InteractDialog(InteractDialogTypes.Message, ms);
                Messenger.Instance.Send(StatusMessage.Empty);
                return false;
            }

            // A warning alone still counts as connected.
            if (!string.IsNullOrEmpty(error))
            {
                DialogMessageSettings mw = new DialogMessageSettings(error, 
                                                        string.Format(TargetingStrings.WarningConnectToTarget, Name),
                                                        DialogMessageType.Warning,
                                                        DialogButton.OK);
                InteractDialog(InteractDialogTypes.Message, mw);
            }

            return true;
        }

        /// <summary>
        /// Connects to the target. First tries with the default encapsulation of the communication type,
        /// then, if the master requests it, tries again with a forced encapsulation.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private bool ConnectToRuntime(ICommChannel channel, string password)
        {
            #region First try with default maximum segment size

            // SSCP always starts with a null channel and 2500 as additional timeout; other types
            // use the given channel and 500.
            bool connected = false;

            if(CommunicationType == CommMasterTypes.CommTypes.SSCP)
            {
                // First try with SSCP encapsulated within TCP
                connected = ConnectToRuntime(null,
                        CommMasterTypes.CommEncapsulationTypes.UseMasterSetting,
                        2500,
                        password);
            }
            else
            {
                connected = ConnectToRuntime(channel,
                        CommMasterTypes.CommEncapsulationTypes.UseMasterSetting,
                        500,
                        password);
            }

            if (connected)
            {
                return true;
            }

            // After a failure, Master is the CommMaster from the failed attempt if it reached
            // ConnectToMaster; if validation stopped first, it is an earlier master or null. The
            // retry depends on that master's type and flags.
            CommMaster master = this.Master as CommMaster;
            if (master == null)
            { 
                return false; 
            }

            switch (master.CommType)
            {
                case CommMasterTypes.CommTypes.SSCP:
                    // At most one retry, with the alternative encapsulation, and only when the
                    // device data asks for it and it differs from the one just tried. The retry
                    // uses a null channel and its own timeout. It can run because every failure
                    // path clears ConnectionRequest.
                    if (master.TargetExtraData.ForceModbusEncapsulation)
                       if (master.Encapsulation != CommMasterTypes.CommEncapsulationTypes.UseModbusRTUOverMaster)
                            connected = ConnectToRuntime(null,
                                CommMasterTypes.CommEncapsulationTypes.UseModbusRTUOverMaster,
                                4000,
                                password);
                    break;
                case CommMasterTypes.CommTypes.SerialModbus:
                    if (master.TargetExtraData.ForceFramesEncapsulation)
                        if (master.Encapsulation != CommMasterTypes.CommEncapsulationTypes.Sscp)
                            connected = ConnectToRuntime(null,
                                CommMasterTypes.CommEncapsulationTypes.Sscp,
                                2000,
                                password);
                    break;
                // Plain BluetoothLe and unlisted types get no retry.
                case CommMasterTypes.CommTypes.BluetoothLeModbus:
                    if (master.TargetExtraData.ForceFramesEncapsulation)
                        if (master.Encapsulation != CommMasterTypes.CommEncapsulationTypes.Sscp)
                            connected = ConnectToRuntime(null,
                                CommMasterTypes.CommEncapsulationTypes.Sscp,
                                4000,
                                password);
                    break;
            }

            // Reached only after a failed first attempt; re-announces the CRC and container
            // properties whatever the retry gave.
            UpdatePropertyChanged();

            return connected;

            #endregion
        }

        /// <summary>
        /// Password-only entry point for derived targets; it uses a null channel.
        /// </summary>
        protected bool ConnectToRuntime(string password = "")
        {
            return ConnectToRuntime(null, password);
        }

        private string CheckConnectionParameters()
        {
            // Returns a user message for the first invalid setting, or null when all pass.
            // Bluetooth LE and unlisted types are not checked.
            switch (this.CommunicationType)
            {
                case CommMasterTypes.CommTypes.SSCP:
                    if (string.IsNullOrEmpty(HostIP)) return TargetingStrings.InvalidHostName;
                    if (HostPort <= 0) return TargetingStrings.InvalidHostPortNumber;                    
                    break;
                case CommMasterTypes.CommTypes.SerialModbus:
                    if (string.IsNullOrEmpty(SerialCOMPort)) return TargetingStrings.InvalidSerialCOMPort;
                    // The number that ExtractNumber finds in the port name must lie in 0..99.
                    int portNumber = SerialCOMPort.ExtractNumber();
                    if (portNumber < 0 || portNumber > 99) return TargetingStrings.InvalidSerialCOMPort;
                    if (SerialModbusNode <= 0 || SerialModbusNode > 255) return TargetingStrings.InvalidSerialModbusNode;
                    // Enum.IsDefined rejects numeric values that are not members of the enum.
                    if (!Enum.IsDefined(typeof(CommMasterTypes.Baudrates), SerialBaudrate)) return TargetingStrings.InvalidSerialBaudRate;
                    if (!Enum.IsDefined(typeof(CommMasterTypes.Bits), SerialDataBits)) return TargetingStrings.InvalidSerialDataLength;
                    break;
                case CommMasterTypes.CommTypes.BluetoothLe:                    

                    break;
            }
            return null;
        }

        /// <summary>
        /// Tries to connects to the Runtime. The connection happens with the given protocol.
        /// </summary>
        /// <param name="encapsulation">Encapsulation to use; UseMasterSetting selects the default one of the CommunicationType.</param>
        /// <param name="additionalTimeout">Additional timeout given to the master.</param>
        /// <returns></returns>
        private bool ConnectToRuntime(ICommChannel channel, CommMasterTypes.CommEncapsulationTypes encapsulation, int additionalTimeout, string password = "")
        {
            // Blocks overlapping attempts and attempts while already connected.
            if (this.ConnectionRequest)
                return false;

            this.ConnectionRequest = true;

            //Handle encapsulation inputs
            if (encapsulation == CommMasterTypes.CommEncapsulationTypes.UseMasterSetting)
            {
                // UseMasterSetting maps per transport: TCP uses SSCP; serial and BLE Modbus use
                // Modbus RTU over the master; plain BLE uses SSCP framing without TCP. Other types
                // pass UseMasterSetting on unchanged.
                switch (CommunicationType)
                {
                    case CommMasterTypes.CommTypes.SSCP: //This is TCP
                        encapsulation = CommMasterTypes.CommEncapsulationTypes.Sscp; //When using TCP allways use SSCP encapsulation!
                        break;
                    case CommMasterTypes.CommTypes.SerialModbus:
                    case CommMasterTypes.CommTypes.BluetoothLeModbus:
                        encapsulation = CommMasterTypes.CommEncapsulationTypes.UseModbusRTUOverMaster;
                        break;
                    case CommMasterTypes.CommTypes.BluetoothLe:
                        encapsulation = CommMasterTypes.CommEncapsulationTypes.SSCPWithoutTCP; //This is Framing = no modbus!
                        break;
                    default:
                        break;
                }
            }

            string checkMessage = CheckConnectionParameters();
            
            // Invalid settings clear ConnectionRequest before returning, so the user can correct
            // them and try again.
            if (!string.IsNullOrEmpty(checkMessage))
            {
                var messageSettings = new DialogMessageSettings(
                                        checkMessage,
                                        ComponentsStrings.Error,
                                        DialogMessageType.Exclamation,
                                        DialogButton.OK);
                InteractDialog(InteractDialogTypes.Message, messageSettings);
                this.ConnectionRequest = false;
                return false;
            }

            // A fresh master for each attempt; only whichever configuration objects it exposes as
            // non-null are filled below.
            CommMaster master = new CommMaster(this.CommunicationType, encapsulation, channel, additionalTimeout);      

            if (master.TcpConfiguration != null)
            {
                var ipValue = this.HostIP;

                if (!string.IsNullOrEmpty(ipValue))
                {
                    // Takes the text inside the last parentheses, e.g. "Unit (myhost)" gives
                    // "myhost"; plain host names pass unchanged.
                    var start = ipValue.LastIndexOf('(');

                    if (start >= 0)
                    {
                        ipValue = ipValue.Substring(start).Trim('(', ')');
                    }
                }

                master.TcpConfiguration.HostName = ipValue;
                master.TcpConfiguration.HostPort = this.HostPort;
            }

            if (master.SerialConfiguration != null)
            {
                master.SerialConfiguration.ComPort = this.SerialCOMPort;
                master.SerialConfiguration.BaudRate = this.SerialBaudrate;
                master.SerialConfiguration.DataBits = this.SerialDataBits;
                master.SerialConfiguration.Parity = this.SerialParity;
                master.SerialConfiguration.StopBits = this.SerialStopBits;
            }

            if(master.BLEConfiguration != null)
            {
                master.BLEConfiguration.DeviceGuid = this.BluetoothDeviceGuid;
                master.BLEConfiguration.Device = this.BluetoothDevice;

                // The buffer limit is the MTU minus the 3-byte SSCP header, e.g. an MTU of 23
                // gives 20; ConnectToMaster passes it to Master.Connect.
                var SSCPHeaderLength = 3;
                MaxTransmissionBufferSize = master.BLEConfiguration.Mtu - SSCPHeaderLength; //Meaning the maxDataTransmissionBufferLength!
            }

            // Applied to every master, whatever the transport.
            master.SetSerialModbusNode(this.SerialModbusNode);

            master.ControllerFeatures = GetControllerFeatures();

            if (!ConnectToMaster(master, password))
            {
                ConnectionRequest = false;
                return false;
            }

            // Runs only after a successful connect, with ConnectionRequest left true.
            OnConnect();

            return true;
        }

        private async void DetectDevices()
        {
            // Declared async void, so callers such as the HostItem setter return before the scan
            // ends, and the list appears later.
            if (this.detectionInProgress)
                return;

            this.detectionInProgress = true;

            IList<string> detectedDevices = null;

            var operation = new LoadingOperation(TargetingStrings.ScanningAvailableDevices, TargetingStrings.DetectingPleaseWait, delay: 1000, timeout: -1);

            await this.LoadingService.ExecuteOperationAsync(operation, () =>
            {
                // Entries become "Name (IP)" with the sentinel appended so the user can scan
                // again. No result falls back to the shared sentinel-only list.
                CommDiscovery.DeviceInfo[] devInfo = CommDiscovery.Discovery(2);
                if (devInfo.Length > 0)
                {
                    detectedDevices = new List<string>();
                    foreach (CommDiscovery.DeviceInfo device in devInfo)
                        detectedDevices.Add(string.Format("{0} ({1})", device.Name, device.IPAddress));
                    detectedDevices.Add(DetectString);
                }
                else
                    detectedDevices = EmptyDetectedDevices;
            });

            this.DetectedDevices = detectedDevices;

            // After a successful scan, the first device is selected through HostIP, which also
            // sets HostItem. Otherwise a change on HostItem tells the view to show the unchanged
            // item instead of the sentinel it last chose.
            if (detectedDevices.Count > 1 && !detectedDevices[0].StartsWith(DetectString))
                this.HostIP = detectedDevices[0];
            else
                this.OnPropertyChanged(nameof(this.HostItem));

            this.detectionInProgress = false;
        }
        private void UpdateDevInfo()
        {
            // The model id selects the target description. The size entry whose Id matches the
            // device size gives DevSize, which is empty when none matches.
            TargetInfo targetInfo = TargetsInfoManager.GetTargetInfo((int)Master.DeviceID.DevModelId);

            if (targetInfo != null)
            {
                DevFamily = targetInfo.Identity.Family.Name;
                DevModel = targetInfo.Identity.Model.Name;
                IDNameCouple size = Array.Find(targetInfo.Identity.Sizes, item => item.Id == Master.DeviceID.DevSize);
                DevSize = size != null ? size.Name : "";
            }
            else
            {
                DevFamily = "Unknown";
                DevModel = "Unknown";
                DevSize = "Unknown";

                // An unknown model disconnects with a dialog unless the override file exists or
                // the device is the simulator. The early return leaves the version fields from any
                // earlier device.
                if (!AllowUnknownDevice && !IsSimulator)
                {
                    Disconnect();

                    DialogMessageSettings messageSettings = new DialogMessageSettings(string.Format(TargetingStrings.UnknownDevice, Master.DeviceID.DevModelId),
                                                                        TargetingStrings.DevNotCompatibleTitle,
                                                                        DialogMessageType.Exclamation,
                                                                        DialogButton.OK);
                    InteractDialog(InteractDialogTypes.Message, messageSettings);
                    return;
                }
            }

            // Applied after the lookup, so the simulator always shows "Simulator" whatever family
            // its model maps to.
            if (IsSimulator) DevFamily = "Simulator";

            // Sixteen upper-case hex digits, e.g. 255 gives "00000000000000FF".
            DevUniqueID = $"{Master.DeviceID.ID:X16}";
            DevFwVer = CommMasterTypes.DevVer.Format(Master.DeviceVer.Firmware);
            DevBootVer = CommMasterTypes.DevVer.Format(Master.DeviceVer.Bootloader);
            DevOsVer = CommMasterTypes.DevVer.Format(Master.DeviceVer.OS);

            object obj = Master.DeviceInfo.GetConfig(Master.DeviceID);

            // Only the two known hardware info types are kept; anything else shows a fixed text.
            if (obj is CommMasterTypes.DevInfo.HWMoreInfoSim || obj is CommMasterTypes.DevInfo.HWMoreInfoStd)
                DevMoreInfo = obj;
            else
                DevMoreInfo = TargetingStrings.NoMoreInfoAvailable;
        }
        private void UpdatePropertyChanged()
        {
            // Raised together because all of them read the master's commissioning or container
            // info.
            OnPropertyChanged(nameof(StcGeometry));
            OnPropertyChanged(nameof(ProfilesCrc));
            OnPropertyChanged(nameof(BinConfigsCrc));
            OnPropertyChanged(nameof(TextConfigsCrc));
            OnPropertyChanged(nameof(DescriptionsCrc));
            OnPropertyChanged(nameof(ContainerSize));
            OnPropertyChanged(nameof(ContainerCrc));
        }

        /// <summary>
        /// Updates Segment Address By Using GetMemoryInfo
        /// </summary>
        private string UpdateSegmentAddress()
        {
            // On error, the previous addresses are kept and the message is returned.
            string error = Master.GetMemoryInfo();
            if (!string.IsNullOrEmpty(error))
                return error;

            CommMasterTypes.MemoryInfo memInfo = Master.MemoryInfo;
            // Cleared first so each Add meets an empty map, since Add throws on an existing key.
            SegmentAddress.Clear();
            SegmentAddress.Add(SegmentKind.Input, memInfo.InputAddress);
            SegmentAddress.Add(SegmentKind.Output, memInfo.OutputAddress);
            SegmentAddress.Add(SegmentKind.VM, memInfo.MemoryAddress);
            SegmentAddress.Add(SegmentKind.Retain, memInfo.RetainAddress);
            SegmentAddress.Add(SegmentKind.Global, memInfo.GlobalAddress);
            SegmentAddress.Add(SegmentKind.Constant, memInfo.ConstantAddress);
            return null;
        }

        private void OnConnectionAlive(object sender, EventArgs e) { }
        private void OnConnectionClose(object sender, EventArgs e) { }
        private void OnConnection(object sender, EventArgs e) { }
        /// <summary>
        /// A lost link is torn down through Disconnect; the other handlers do nothing.
        /// </summary>
        private void OnConnectionLost(object sender, EventArgs e) { Disconnect(); }
        private void OnConnectionTimeout(object sender, EventArgs e) { }

        #region UI Hiding Support Private Members

        private bool hideUserInterface;
        /// <summary>
        /// Null means the default dispatcher, which is built on the next read of InteractDialog.
        /// </summary>
        private Func<InteractDialogTypes,DialogSettings,object> interactDialog;
        
        #endregion 

        #region Private Members 

        private CommMasterTypes.CommTypes communicationType;        
        private string hostIP;
        /// <summary>
        /// Display value of the host selector. HostIP updates it, but a selection stored here does
        /// not update HostIP.
        /// </summary>
        private string hostItem;
        private int hostPort;
        private CommMasterTypes.Baudrates serialBaudrate;
        private string serialCOMPort;
        private CommMasterTypes.Bits serialDataBits;
        private byte serialModbusNode;
        private Parity serialParity;
        private StopBits serialStopBits;
        private Guid bluetoothDeviceGuid;
        private IDevice bluetoothDevice;
        private string devBootVer;
        private string devFamily;
        private string devFwVer;
        private string devModel;
        private object devMoreInfo;
        private string devOsVer;
        private string devSize;
        private string devUniqueID;

        private ICommand cmdUpdateAvailableComPorts;

        #endregion 

        #region Private

        private string passwordBinary = "";
        /// <summary>
        /// Holds the last password entered during a connection; it is not saved to XML.
        /// </summary>
        private string passwordConnection = "";
        
        private CommMasterTypes.EncryptionType encryption;

        private bool connectionRequest;

        #endregion
    }
}
