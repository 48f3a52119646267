using System;

namespace ObvaVex
{
    /// <summary>
    /// Converts values to and from big-endian bytes, whatever the order of this machine
    /// </summary>
    public static class BigEndianBytesConverter
    {
        public static byte[] GetBytes(ushort value)
        {
            return new byte[] { (byte)(value >> 8), (byte)value };
        }

        public static byte[] GetBytes(uint value)
        {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        public static byte[] GetBytes(int value)
        {
            return GetBytes((uint)value);
        }

        public static ushort ToUInt16(byte[] value, int startIndex)
        {
            return (ushort)((value[startIndex] << 8) | value[startIndex + 1]);
        }

        public static uint ToUInt32(byte[] value, int startIndex)
        {
            return (uint)((value[startIndex] << 24) | (value[startIndex + 1] << 16) | (value[startIndex + 2] << 8) | value[startIndex + 3]);
        }
    }
}
