// Stand-in of Plugin.BluetoothLE for building and running without a phone.
using System;

namespace Plugin.BluetoothLE
{
    /// <summary>
    /// A thread-safe FIFO of bytes: Write appends, Read takes what is there (never waits).
    /// </summary>
    public class ByteQueue
    {
        private readonly object sync = new object();
        private byte[] buffer = new byte[256];
        private int head;
        private int count;

        public int Available
        {
            get { lock (sync) return count; }
        }

        public void Reset()
        {
            lock (sync)
            {
                head = 0;
                count = 0;
            }
        }

        public void Write(byte[] data, int offset, int size)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (offset < 0 || size < 0 || offset + size > data.Length) throw new ArgumentOutOfRangeException(nameof(size));

            lock (sync)
            {
                if (count + size > buffer.Length)
                {
                    byte[] bigger = new byte[Math.Max(buffer.Length * 2, count + size)];
                    CopyOut(bigger, 0, count);
                    buffer = bigger;
                    head = 0;
                }

                int tail = (head + count) % buffer.Length;
                int first = Math.Min(size, buffer.Length - tail);
                Buffer.BlockCopy(data, offset, buffer, tail, first);
                Buffer.BlockCopy(data, offset + first, buffer, 0, size - first);
                count += size;
            }
        }

        /// <summary>
        /// Moves up to size bytes into data at offset; returns how many it moved (0 if empty).
        /// </summary>
        public int Read(byte[] data, int offset, int size)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (offset < 0 || size < 0 || offset + size > data.Length) throw new ArgumentOutOfRangeException(nameof(size));

            lock (sync)
            {
                int n = Math.Min(size, count);
                CopyOut(data, offset, n);
                head = (head + n) % buffer.Length;
                count -= n;
                if (count == 0)
                    head = 0;
                return n;
            }
        }

        private void CopyOut(byte[] data, int offset, int n)
        {
            int first = Math.Min(n, buffer.Length - head);
            Buffer.BlockCopy(buffer, head, data, offset, first);
            Buffer.BlockCopy(buffer, 0, data, offset + first, n - first);
        }
    }
}
