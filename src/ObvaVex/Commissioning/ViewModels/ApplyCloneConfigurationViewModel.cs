using System;
using System.Collections.Generic;
using System.Windows.Input;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Communication.CommMasterTypes;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Resources;
using ObvaVex.Components.Services;
using ObvaVex.Targeting;

namespace ObvaVex.Components.ViewModels
{
    /// <summary>
    /// View model used when a cloned configuration needs another application, firmware or boot than the device has:
    /// the user picks the packet (.pack) that brings them, and the packet is checked against the cloned configuration.
    /// </summary>
    public class ApplyCloneConfigurationViewModel : BaseDialogViewModel
    {
        #region Attributes

        private ApplicationInfo cloneInfo;
        private bool needApplication;
        private bool needFirmware;
        private bool needBoot;
        private string packetFilePath;
        private string errorInfo;

        private ICommand cmdBrowsePacket;

        #endregion

        #region Properties

        /// <summary>
        /// Gets if the device application differs from the one of the cloned configuration.
        /// </summary>
        public bool NeedApplication
        {
            get => needApplication;
            private set => SetProperty(ref needApplication, value);
        }

        /// <summary>
        /// Gets if the device firmware differs from the one of the cloned configuration.
        /// </summary>
        public bool NeedFirmware
        {
            get => needFirmware;
            private set => SetProperty(ref needFirmware, value);
        }

        /// <summary>
        /// Gets if the device boot differs from the one of the cloned configuration.
        /// </summary>
        public bool NeedBoot
        {
            get => needBoot;
            private set => SetProperty(ref needBoot, value);
        }

        /// <summary>
        /// Gets the path of the chosen packet.
        /// </summary>
        public string PacketFilePath
        {
            get => packetFilePath;
            private set => SetProperty(ref packetFilePath, value);
        }

        /// <summary>
        /// Gets the chosen packet; null until a packet that fits the cloned configuration is chosen.
        /// </summary>
        public SmartPacket Packet { get; private set; }

        /// <summary>
        /// Gets or sets the error that keeps the dialog open.
        /// </summary>
        public string ErrorInfo
        {
            get => errorInfo;
            set => SetProperty(ref errorInfo, value);
        }

        /// <summary>
        /// Command to choose the packet file.
        /// </summary>
        public ICommand CmdBrowsePacket => cmdBrowsePacket ?? (cmdBrowsePacket = new DelegateCommand(BrowsePacket));

        #endregion

        #region Public methods

        /// <summary>
        /// Compares the cloned configuration with the device, to know which binaries the packet must bring.
        /// </summary>
        /// <param name="configuration">The cloned configuration.</param>
        /// <param name="deviceVer">The firmware and boot versions of the device.</param>
        /// <param name="deviceInfo">The application of the device.</param>
        public void Init(Configuration configuration, DevVer deviceVer, ApplicationInfo deviceInfo)
        {
            cloneInfo = configuration.Info;
            Packet = null;
            PacketFilePath = null;
            ErrorInfo = null;

            NeedApplication = ConfigurationManager.NeedBinaryDownload(ConfigurationManager.BinTypes.App, cloneInfo, deviceInfo, deviceVer);
            NeedFirmware = ConfigurationManager.NeedBinaryDownload(ConfigurationManager.BinTypes.Fw, cloneInfo, deviceInfo, deviceVer);
            NeedBoot = ConfigurationManager.NeedBinaryDownload(ConfigurationManager.BinTypes.Boot, cloneInfo, deviceInfo, deviceVer);

            Title = CommissioningStrings.ApplyCloneConfig;

            // Tell what the packet has to bring
            var lines = new List<string>();
            if (NeedApplication)
            {
                lines.Add(cloneInfo.Name + " " + string.Format(ComponentsStrings.AppVersion, cloneInfo.Version));
            }
            if (NeedFirmware)
            {
                lines.Add(ComponentsStrings.FWVersion + ": " + cloneInfo.FirmwareVersion);
            }
            if (NeedBoot)
            {
                lines.Add(ComponentsStrings.BootVersion + ": " + cloneInfo.BootloaderVersion);
            }
            Message = string.Join(Environment.NewLine, lines);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Accepts the dialog only when a packet that fits the cloned configuration was chosen.
        /// </summary>
        protected override void SetResult(DialogResult result)
        {
            if (result == DialogResult.OK && Packet == null)
            {
                ErrorInfo = string.Format(ComponentsStrings.InvalidFileFormat, PacketFilePath);
                return;
            }

            base.SetResult(result);
        }

        #endregion

        #region Private methods

        private void BrowsePacket()
        {
            var filters = new[] { new Tuple<string, string>(".pack", CommissioningStrings.DownloadSmartPacketSmartPacketFiles) };
            var files = DialogService.BrowseFile(new DialogFileSettings(CommissioningStrings.DownloadSmartPacketSelectFile,
                null, ".pack", filters, null, false));

            if (files == null || files.Length == 0)
            {
                return;
            }

            PacketFilePath = files[0];

            var packet = new SmartPacket(PacketFilePath);
            Packet = Fits(packet) ? packet : null;
            ErrorInfo = Packet == null ? string.Format(ComponentsStrings.InvalidFileFormat, PacketFilePath) : null;
        }

        /// <summary>
        /// Checks that the packet brings every binary the device needs, and that every binary it brings is the one of the cloned configuration.
        /// </summary>
        private bool Fits(SmartPacket packet)
        {
            if (!packet.IsOk)
            {
                return false;
            }

            var packetFirmware = packet.TryGetValidBinInfo(SmartPacketBinary.Firmware);
            var packetBoot = packet.TryGetValidBinInfo(SmartPacketBinary.Boot);

            if (packet.ContainsApplication)
            {
                var packetInfo = packet.TryGetCommissioningInfo().Info;
                if (packetInfo == null || ConfigurationManager.NeedBinaryDownload(ConfigurationManager.BinTypes.App, cloneInfo, packetInfo, packetFirmware, packetBoot))
                {
                    return false;
                }
            }
            else if (NeedApplication)
            {
                return false;
            }

            if (packetFirmware != null)
            {
                if (ConfigurationManager.NeedBinaryDownload(ConfigurationManager.BinTypes.Fw, cloneInfo, null, packetFirmware, packetBoot))
                {
                    return false;
                }
            }
            else if (NeedFirmware)
            {
                return false;
            }

            if (packetBoot != null)
            {
                if (ConfigurationManager.NeedBinaryDownload(ConfigurationManager.BinTypes.Boot, cloneInfo, null, packetFirmware, packetBoot))
                {
                    return false;
                }
            }
            else if (NeedBoot)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
