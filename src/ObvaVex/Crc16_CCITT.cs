namespace ObvaVex
{
    /// <summary>
    /// CRC-16/CCITT (polynomial 0x1021, initial value 0xFFFF), most significant bit first
    /// </summary>
    public static class Crc16_CCITT
    {
        private const ushort InitialValue = 0xFFFF;

        /// <summary>
        /// Computes the CRC of the first <paramref name="length"/> bytes of <paramref name="data"/>
        /// </summary>
        public static ushort Crc16(int length, byte[] data)
        {
            return Crc16Ex(InitialValue, length, data);
        }

        /// <summary>
        /// Continues the CRC <paramref name="crc"/> over the first <paramref name="length"/> bytes of <paramref name="data"/>
        /// </summary>
        public static ushort Crc16Ex(ushort crc, int length, byte[] data)
        {
            for (int i = 0; i < length; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = ((crc & 0x8000) != 0) ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }
    }
}
