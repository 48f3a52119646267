using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Commissioning.Mobile.DataModels.NFC;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ObvaVex.Commissioning.Mobile.Services
{
    /// <summary>
    /// Finds the profile (<see cref="DeviceConfig"/>) of the device the workspace connects to.
    /// </summary>
    public class DeviceManager
    {
        private readonly MobileWorkspace workspace;

        public DeviceManager(MobileWorkspace workspace)
        {
            this.workspace = workspace;
        }

        /// <summary>
        /// Gets the profile of the connected device: for an NFC tag, the product its header named (the workspace paths),
        /// telling <paramref name="found"/> whether that product's package is already on the phone; for a Modbus device,
        /// the project its Report Slave ID names (an Applica or a PJ firmware section). Null when the device names none.
        /// </summary>
        public DeviceConfig LoadDeviceConfig(bool fromNfc, Action<bool> found = null)
        {
            if (fromNfc)
            {
                found?.Invoke(File.Exists(workspace.Paths.ManifestFilePath));
                return string.IsNullOrEmpty(workspace.Paths.ProductId) ? null : new DeviceConfig(workspace.Paths.ProductId, ToVersion(workspace.ProjectVersion));
            }

            IEnumerable<OptionalSection> sections = workspace.CurrentSlaveIdResponse?.Data?.OptionalSections ?? Enumerable.Empty<OptionalSection>();
            ApplicaOptionalSection applica = sections.OfType<ApplicaOptionalSection>().FirstOrDefault();
            if (applica != null)
            {
                return new DeviceConfig(applica.ProjectID.ToString(), ToVersion(applica.ProjectRelease));
            }

            LegacyPJFirmwareOptionalSection firmware = sections.OfType<LegacyPJFirmwareOptionalSection>().FirstOrDefault();
            return firmware == null ? null : new DeviceConfig(firmware.ProjectID.ToString(), null);
        }

        private static Version ToVersion(string text) => Version.TryParse(text, out Version version) ? version : null;
    }

    /// <summary>
    /// The profile of a device: its product, version, Modbus timing and model.
    /// </summary>
    public class DeviceConfig
    {
        public DeviceConfig(string productName, Version version)
        {
            ProductName = productName;
            Version = version;
        }

        public string ProductName { get; }

        public Version Version { get; }

        public DeviceModbusParameters ModbusParameters { get; } = new DeviceModbusParameters();

        /// <summary>
        /// The model of the device among the target models (empty when not known).
        /// </summary>
        public Guid ModelGuid { get; set; }
    }

    /// <summary>
    /// The Modbus timing of a device profile.
    /// </summary>
    public class DeviceModbusParameters
    {
        /// <summary>
        /// The least delay between two Modbus cycles, in milliseconds.
        /// </summary>
        public int MinCycleDelay { get; set; }
    }

    /// <summary>
    /// A device model a profile stands for.
    /// </summary>
    public class TargetModel
    {
        public Guid ID { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// The built-in device profiles.
    /// </summary>
    public static class Profiles
    {
        /// <summary>
        /// The profile of a Rextroller (HEOS) device, which answers no Report Slave ID.
        /// </summary>
        public static DeviceConfig Rextroller { get; } = new DeviceConfig("Rextroller", new Version(2, 0));

        /// <summary>
        /// Gets the models a profile stands for: the one its model guid names.
        /// </summary>
        public static List<TargetModel> GetTargetModelsFromMachineProfile(DeviceConfig profile)
        {
            return new List<TargetModel> { new TargetModel { ID = profile.ModelGuid, Name = profile.ProductName } };
        }
    }

    /// <summary>
    /// The application codes of the devices known without a profile (App_ACU as the code gives it when debugging; the
    /// code gives no other, so App_BCU follows it and the custom Modbus variants take their model numbers).
    /// </summary>
    public static class ApplicationCode
    {
        public const uint App_ACU = 0x120;
        public const uint App_BCU = 0x121;
        public const uint ACU101 = 101;
        public const uint BCU100 = 100;
    }

    /// <summary>
    /// The hardware codes of the devices known without a profile (as <see cref="MobileWorkspace.GetCurrentDeviceTypeFromSlaveIdResponse"/> reads them).
    /// </summary>
    public static class HardwareCode
    {
        public const uint ACU = 0x01B2;
        public const uint BCU = 0x020D;
        public const uint ACU101 = 101;
        public const uint BCU100 = 100;
    }

    /// <summary>
    /// How the app talks to devices.
    /// </summary>
    public static class CommConfig
    {
        public static CommChannelType ChannelType { get; set; }
    }

    /// <summary>
    /// The kinds of channel of <see cref="CommConfig"/>: a real device, or a dummy one that answers without a device profile.
    /// </summary>
    public enum CommChannelType
    {
        Device,
        DUMMY
    }

    /// <summary>
    /// Thrown when no profile is found for the connected device.
    /// </summary>
    public class DeviceConfigNotFoundException : Exception
    {
        public NFCHeader NfcHeader { get; set; }

        public string ProductFullName { get; set; }

        public uint[] CodeNums { get; set; }

        public uint BootloaderVersion { get; set; }

        public uint FirmwareVersion { get; set; }

        public uint HardwareCode { get; set; }
    }

    /// <summary>
    /// Thrown when the device asks for a reader password the user has not set.
    /// </summary>
    public class MissingReaderPasswordException : Exception
    {
    }
}
