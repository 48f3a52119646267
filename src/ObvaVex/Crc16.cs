namespace ObvaVex
{
    /// <summary>
    /// CRC-16 (polynomial 0x8005 reflected, initial value 0)
    /// </summary>
    public class Crc16
    {
        private const ushort Polynomial = 0xA001;
        private static readonly ushort[] table = CreateTable();

        /// <summary>
        /// Computes the checksum of the bytes from <paramref name="start"/> to the end
        /// </summary>
        public ushort ComputeChecksum(byte[] bytes, int start = 0)
        {
            ushort crc = 0;
            for (int i = start; i < bytes.Length; i++)
            {
                crc = (ushort)((crc >> 8) ^ table[(byte)(crc ^ bytes[i])]);
            }
            return crc;
        }

        /// <summary>
        /// Computes the checksum as two bytes, low byte first
        /// </summary>
        public byte[] ComputeChecksumBytes(byte[] bytes, int start = 0)
        {
            ushort crc = ComputeChecksum(bytes, start);
            return new byte[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }

        private static ushort[] CreateTable()
        {
            var result = new ushort[256];
            for (ushort i = 0; i < result.Length; i++)
            {
                ushort value = 0;
                ushort temp = i;
                for (byte j = 0; j < 8; j++)
                {
                    value = (((value ^ temp) & 0x0001) != 0) ? (ushort)((value >> 1) ^ Polynomial) : (ushort)(value >> 1);
                    temp >>= 1;
                }
                result[i] = value;
            }
            return result;
        }
    }
}
