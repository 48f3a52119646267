/*
 * Decodes a device-information block of NFC data into typed fields. LoadInternal moves an offset
 * through the buffer and reads, in order, the serial number, firmware version, bootloader version,
 * hardware code and machine type. Each value is read with BitConverter, so bytes are taken in the
 * platform's byte order.
 */
using ObvaVex.Utils;
using System;

namespace ObvaVex.Commissioning.Mobile.DataModels.NFC
{
    public class DeviceInfoNFCHeader : BaseNFCHeader
    {
        private const int SERIAL_NUMBER_SIZE = 8;
        private const int FIRMWARE_VERSION_SIZE = 4;
        private const int BOOTLOADER_VERSION_SIZE = 4;
        private const int HARDWARE_CODE_SIZE = 2;
        private const int MACHINE_TYPE_SIZE = 2;

        /// <summary>
        /// Size is 32, while the fields read below take 20 bytes from the start offset (8+4+4+2+2).
        /// </summary>
        public static int Size { get { return 32; } }

        public UInt64 SerialNumber { get; set; }

        public UInt32 FirmwareVersion { get; set; }

        public UInt32 BootloaderVersion { get; set; }

        public UInt16 HardwareCode { get; set; }

        public UInt16 MachineType { get; set; }

        protected override bool LoadInternal(byte[] readedBytes, int offset, out string error)
        {
            error = null;

            // Each read takes a slice at the current offset, then moves the offset past that
            // field, so the order of these reads fixes the layout.
            SerialNumber = BitConverter.ToUInt64(readedBytes.Slice(offset, SERIAL_NUMBER_SIZE), 0);
            offset += SERIAL_NUMBER_SIZE;

            FirmwareVersion = BitConverter.ToUInt32(readedBytes.Slice(offset, FIRMWARE_VERSION_SIZE), 0);
            offset += FIRMWARE_VERSION_SIZE;

            BootloaderVersion = BitConverter.ToUInt32(readedBytes.Slice(offset, BOOTLOADER_VERSION_SIZE), 0);
            offset += BOOTLOADER_VERSION_SIZE;

            HardwareCode = BitConverter.ToUInt16(readedBytes.Slice(offset, HARDWARE_CODE_SIZE), 0);
            offset += HARDWARE_CODE_SIZE;

            MachineType = BitConverter.ToUInt16(readedBytes.Slice(offset, MACHINE_TYPE_SIZE), 0);
            offset += MACHINE_TYPE_SIZE;

            return true;
        }
    }
}
