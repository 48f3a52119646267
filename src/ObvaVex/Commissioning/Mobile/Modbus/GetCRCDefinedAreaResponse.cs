/*
 * Reads a reply that holds a byte count at index 3 and that many value bytes from index 4, and
 * exposes them as one unsigned number.
 */
using System;
using System.Globalization;
using System.Linq;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public class GetCRCDefinedAreaResponse : BootLoaderMessage
    {
        byte NByte { get; set; }
        byte[] Release { get; set; }
        public UInt32 CRC
        {
            get
            {
                // Joins the bytes as hex with the first byte most significant, so 12 34 becomes
                // 0x1234. A count of zero gives an empty string, and more than four nonzero bytes
                // overflow; both make Parse throw.
                String releaseHex = String.Join("", Release.Take(NByte).Select(x => x.ToString("X2")));
                return UInt32.Parse(releaseHex, NumberStyles.HexNumber);
            }
        }

        public bool Compare(UInt32 value)
        {
            return value == this.CRC;
        }

        protected override void FillResponse()
        {
            base.FillResponse();
            this.NByte = MessageFrame[3];
            this.Release = new byte[this.NByte];
            Array.Copy(MessageFrame, 4, this.Release, 0, NByte);
        }
    }
}
