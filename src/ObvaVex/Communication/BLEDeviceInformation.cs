/*
 * Carries the five text values a BLE device reports about itself; they are set once by the
 * constructor and are get-only afterwards.
 */
namespace ObvaVex.Communication
{
    public class BLEDeviceInformation
    {
        public string ManufacturerNameString { get; }
        public string ModelNumberString { get; }
        public string SerialNumberString { get; }
        public string HardwareRevisionString { get; }
        public string FirmwareRevisionString { get; }

        /// <summary>
        /// Arguments are stored as given, in the same order as the properties, with no null check.
        /// </summary>
        public BLEDeviceInformation(string manufacturerNameString, string modelNumberString, string serialNumberString, string hardwareRevisionString, string firmwareRevisionString)
        {
            ManufacturerNameString = manufacturerNameString;
            ModelNumberString = modelNumberString;
            SerialNumberString = serialNumberString;
            HardwareRevisionString = hardwareRevisionString;
            FirmwareRevisionString = firmwareRevisionString;
        }
    }
}
