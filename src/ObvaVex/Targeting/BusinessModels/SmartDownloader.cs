using System;
using System.Collections.Generic;
using System.IO;
using ObvaVex.Communication;
using ObvaVex.Components.Services;
using ObvaVex.Targeting.Resources;
using ObvaVex.Utils;

namespace ObvaVex.Targeting.BusinessModels
{
    /// <summary>
    /// Downloads a <see cref="SmartPacket"/> to a <see cref="RuntimeTarget"/>. The bootloader and
    /// the firmware of the packet that the device does not have yet are downloaded first, as a
    /// packet of their own; the device then reboots to update itself and the target connects
    /// again. The rest of the packet, the application, is downloaded last. Each packet goes to the
    /// device through the download routine given to the constructor.
    /// </summary>
    public class SmartDownloader
    {
        #region Constant Fields

        /// <summary>
        /// Time, in milliseconds, the device takes to reboot and update its software.
        /// </summary>
        private const int REBOOT_TIME = 60000;

        /// <summary>
        /// Time, in milliseconds, between the connection attempts after the reboot; the attempts
        /// end once REBOOT_TIME has passed.
        /// </summary>
        private const int RECONNECT_INTERVAL = 5000;

        #endregion

        #region Fields

        private readonly byte[] binaryData;
        private readonly RuntimeTarget target;

        /// <summary>
        /// Download routine with the parameters of <see cref="RuntimeTarget.FullDownload"/>: file
        /// name, operation, progress callback, package name, do-not-load-app and ask-to-continue;
        /// it returns the error message, null or empty on success.
        /// </summary>
        private readonly Func<string, LoadingOperation, CommMasterTypes.OnDownloadProcessDelegate, string, bool, bool, string> fullDownload;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a downloader of the given packet.
        /// </summary>
        /// <param name="binaryData">The content of the packet.</param>
        /// <param name="target">The target to download to.</param>
        /// <param name="fullDownload">The routine downloading a packet file to the target.</param>
        public SmartDownloader(byte[] binaryData, RuntimeTarget target, Func<string, LoadingOperation, CommMasterTypes.OnDownloadProcessDelegate, string, bool, bool, string> fullDownload)
        {
            this.binaryData = binaryData;
            this.target = target;
            this.fullDownload = fullDownload;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Downloads the packet, connecting the target first when it is offline.
        /// </summary>
        /// <param name="operation">The loading operation showing the progress, or null.</param>
        /// <param name="onProcess">Callback receiving the download events, or null.</param>
        /// <param name="onWarning">Callback receiving the warnings, or null.</param>
        /// <returns>The error message, or null when the packet was downloaded.</returns>
        public string SmartDownload(LoadingOperation operation, CommMasterTypes.OnDownloadProcessDelegate onProcess, Action<string> onWarning)
        {
            var packet = new SmartPacket(binaryData);
            if (!packet.IsOk)
                return string.Format(TargetingStrings.FullDownloadSmartAppExtractionErr_0, string.Empty);

            if (!target.OnLine && !target.Connect())
                return string.IsNullOrEmpty(target.ConnectionError) ? TargetingStrings.FailedToConnectToTarget : target.ConnectionError;

            // Bootloader and firmware the device needs
            var error = CheckBinary(packet, SmartPacketBinary.Boot, target.Master.DeviceVer.Bootloader, onWarning, out bool downloadBoot);
            if (error != null)
                return error;

            error = CheckBinary(packet, SmartPacketBinary.Firmware, target.Master.DeviceVer.Firmware, onWarning, out bool downloadFirmware);
            if (error != null)
                return error;

            var binaries = (downloadBoot ? SmartPacketBinary.Boot : SmartPacketBinary.None)
                           | (downloadFirmware ? SmartPacketBinary.Firmware : SmartPacketBinary.None);

            // The application packet never carries them
            var fwBootPacket = packet.ExtractFwBoot(binaries);
            packet.Remove(SmartPacketBinary.Boot);
            packet.Remove(SmartPacketBinary.Firmware);

            if (fwBootPacket != null)
            {
                if (target.IsSimulator)
                {
                    onWarning?.Invoke(string.Format(TargetingStrings.FullDownloadSmartFwPack, GetPackageName(binaries)));
                }
                else
                {
                    error = DownloadFwBoot(fwBootPacket, GetPackageName(binaries), packet.ContainsApplication, operation, onProcess, onWarning);
                    if (error != null)
                        return error;
                }
            }

            if (!packet.ContainsApplication)
                return null;

            // Application
            return Download(packet, TargetingStrings.Application, false, operation, onProcess, TargetingStrings.FullDownloadSmartAppExtractionErr_0);
        }

        /// <summary>
        /// Checks a binary of the packet against the version the device has.
        /// </summary>
        /// <param name="packet">The packet.</param>
        /// <param name="binary">The binary, bootloader or firmware.</param>
        /// <param name="deviceVersion">The version of the binary in the device.</param>
        /// <param name="onWarning">Callback receiving the warnings, or null.</param>
        /// <param name="download">True when the packet holds the binary and the device needs it.</param>
        /// <returns>The error message, or null.</returns>
        private static string CheckBinary(SmartPacket packet, SmartPacketBinary binary, uint deviceVersion, Action<string> onWarning, out bool download)
        {
            download = false;
            bool boot = binary == SmartPacketBinary.Boot;

            var info = packet.TryGetBinaryInfo(binary);
            if (info != null && !info.IsValid)
                return boot ? TargetingStrings.FullDownloadSmartBootInvalid : TargetingStrings.FullDownloadSmartFwInvalid;

            switch (packet.TryGetBinVersion(binary, out int version))
            {
                // The binary itself
                case SmartPacketBinaryStatus.Present:
                    if (version == deviceVersion)
                        onWarning?.Invoke(string.Format(boot ? TargetingStrings.FullDownloadSmartBootAlreadyThere : TargetingStrings.FullDownloadSmartFwAlreadyThere, BinaryFileInfo.FormatVersion(version)));
                    else
                        download = true;
                    break;

                // Only the version the application needs
                case SmartPacketBinaryStatus.Reference:
                    if (version != deviceVersion)
                        onWarning?.Invoke(string.Format(boot ? TargetingStrings.FullDownloadSmartBootNotPresent : TargetingStrings.FullDownloadSmartFwNotPresent, BinaryFileInfo.FormatVersion(version)));
                    break;
            }

            return null;
        }

        /// <summary>
        /// Downloads the bootloader and firmware packet, after which the device reboots. When the
        /// application follows, waits for the reboot and connects again; otherwise warns when to
        /// connect.
        /// </summary>
        /// <returns>The error message, or null.</returns>
        private string DownloadFwBoot(SmartPacket fwBootPacket, string packageName, bool applicationFollows, LoadingOperation operation, CommMasterTypes.OnDownloadProcessDelegate onProcess, Action<string> onWarning)
        {
            var error = Download(fwBootPacket, packageName, true, operation, onProcess, TargetingStrings.FullDownloadSmartFwBootExtractionErr_0);
            if (error != null)
                return string.Format(TargetingStrings.FullDownloadSmartFwBootDownloadKO_0, error);

            target.Disconnect();

            if (!applicationFollows)
            {
                onWarning?.Invoke(string.Format(TargetingStrings.FullDownloadSmartTryConnect_0, DateTime.Now.AddMilliseconds(REBOOT_TIME).ToLongTimeString()));
                return null;
            }

            if (operation != null)
                operation.Message = TargetingStrings.FullDownloadSmartWaitingRebootMsg;

            for (int elapsed = 0; elapsed < REBOOT_TIME && !target.OnLine; elapsed += RECONNECT_INTERVAL)
            {
                TaskUtils.Delay(RECONNECT_INTERVAL);
                target.Connect(1);
            }

            if (!target.OnLine)
                return string.Format(TargetingStrings.FullDownloadSmartConnectFailedAfterReboot, target.ConnectionError);

            return null;
        }

        /// <summary>
        /// Saves a packet to a temporary file and downloads it.
        /// </summary>
        /// <param name="extractionError">Message, with the error as argument, returned when the packet cannot be saved.</param>
        /// <returns>The error message, or null.</returns>
        private string Download(SmartPacket packet, string packageName, bool doNotLoadApp, LoadingOperation operation, CommMasterTypes.OnDownloadProcessDelegate onProcess, string extractionError)
        {
            var fileName = PathUtils.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pack");
            try
            {
                var error = packet.Save(fileName);
                if (!string.IsNullOrEmpty(error))
                    return string.Format(extractionError, error);

                error = fullDownload(fileName, operation, onProcess, packageName, doNotLoadApp, false);
                return string.IsNullOrEmpty(error) ? null : error;
            }
            finally
            {
                FileUtils.DeleteSafe(fileName);
            }
        }

        /// <summary>
        /// Gets the name shown for a packet of the given binaries.
        /// </summary>
        private static string GetPackageName(SmartPacketBinary binaries)
        {
            var names = new List<string>();
            if (binaries.HasFlag(SmartPacketBinary.Boot))
                names.Add(TargetingStrings.Bootloader);
            if (binaries.HasFlag(SmartPacketBinary.Firmware))
                names.Add(TargetingStrings.Firmware);
            return string.Join(" + ", names);
        }

        #endregion
    }
}
