namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>
    /// Class for wrapping general device information (not embedded).
    /// </summary>
    public class DeviceInfoData
    {
        /// <summary>
        /// Serial number.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Firmware version.
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Bootloader version.
        /// </summary>
        public string BootloaderVersion { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DeviceInfoData() { }
    }
}
