using System;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Communication utils: device time and Modbus CRC
    /// </summary>
    public static class CommUtils
    {
        private static readonly DateTime DeviceEpoch = new DateTime(1970, 1, 1);

        /// <summary>
        /// Converts the device time (seconds since 1970-01-01) to a date
        /// </summary>
        public static DateTime FromDeviceTime(uint time)
        {
            return DeviceEpoch.AddSeconds(time);
        }

        /// <summary>
        /// Converts a date to the device time (seconds since 1970-01-01)
        /// </summary>
        public static uint ToDeviceTime(DateTime time)
        {
            return (uint)(time - DeviceEpoch).TotalSeconds;
        }

        /// <summary>
        /// CRC-16/MODBUS (polynomial 0x8005 reflected, initial value 0xFFFF)
        /// </summary>
        public static class Crc16Modbus
        {
            /// <summary>
            /// Computes the CRC of the first <paramref name="length"/> bytes of <paramref name="data"/>
            /// </summary>
            public static ushort Crc16(int length, byte[] data)
            {
                ushort crc = 0xFFFF;
                for (int i = 0; i < length; i++)
                {
                    crc ^= data[i];
                    for (int bit = 0; bit < 8; bit++)
                    {
                        crc = ((crc & 0x0001) != 0) ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                    }
                }
                return crc;
            }
        }
    }
}
