using System;
using System.Buffers.Binary;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Byte array extensions
    /// </summary>
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Gets a copy of <paramref name="length"/> bytes from <paramref name="start"/>
        /// </summary>
        public static byte[] Slice(this byte[] source, int start, int length)
        {
            var result = new byte[length];
            Buffer.BlockCopy(source, start, result, 0, length);
            return result;
        }

        /// <summary>
        /// Gets a copy of the bytes from <paramref name="start"/> to the end
        /// </summary>
        public static byte[] Slice(this byte[] source, int start)
        {
            return source.Slice(start, source.Length - start);
        }

        /// <summary>
        /// Sets every byte to <paramref name="value"/>
        /// </summary>
        public static void Fill(this byte[] source, byte value)
        {
            Array.Fill(source, value);
        }

        /// <summary>
        /// Gets a new array with <paramref name="other"/> after the bytes of <paramref name="source"/>
        /// </summary>
        public static byte[] Append(this byte[] source, byte[] other)
        {
            var result = new byte[source.Length + other.Length];
            Buffer.BlockCopy(source, 0, result, 0, source.Length);
            Buffer.BlockCopy(other, 0, result, source.Length, other.Length);
            return result;
        }

        /// <summary>
        /// Gets a new array with <paramref name="other"/> before the bytes of <paramref name="source"/>
        /// </summary>
        public static byte[] Prepend(this byte[] source, byte[] other)
        {
            return other.Append(source);
        }

        /// <summary>
        /// Reads a big-endian unsigned 16-bit value at <paramref name="index"/>
        /// </summary>
        public static ushort ToUInt16(this byte[] source, int index)
        {
            return BinaryPrimitives.ReadUInt16BigEndian(source.AsSpan(index));
        }

        /// <summary>
        /// Reads a big-endian signed 16-bit value at <paramref name="index"/>
        /// </summary>
        public static short ToInt16(this byte[] source, int index)
        {
            return BinaryPrimitives.ReadInt16BigEndian(source.AsSpan(index));
        }

        /// <summary>
        /// Reads a big-endian signed 32-bit value at <paramref name="index"/>
        /// </summary>
        public static int ToInt32(this byte[] source, int index)
        {
            return BinaryPrimitives.ReadInt32BigEndian(source.AsSpan(index));
        }

        /// <summary>
        /// Reads a big-endian unsigned 64-bit value at <paramref name="index"/>
        /// </summary>
        public static ulong ToUInt64(this byte[] source, int index)
        {
            return BinaryPrimitives.ReadUInt64BigEndian(source.AsSpan(index));
        }
    }
}
