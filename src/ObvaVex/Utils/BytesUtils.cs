namespace ObvaVex.Utils
{
    /// <summary>
    /// Byte and size utils
    /// </summary>
    public static class BytesUtils
    {
        /// <summary>
        /// Gets <paramref name="target"/> with the bits of <paramref name="mask"/> taken from <paramref name="source"/>
        /// </summary>
        public static byte SetBits(byte target, byte source, byte mask)
        {
            return (byte)((target & ~mask) | (source & mask));
        }

        /// <summary>
        /// Rounds <paramref name="size"/> up to a multiple of <paramref name="alignment"/>
        /// </summary>
        public static int AlignSize(int size, int alignment)
        {
            return (size + alignment - 1) / alignment * alignment;
        }
    }
}
