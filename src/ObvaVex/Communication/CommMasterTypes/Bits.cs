/*
 * Character lengths for a serial link whose enum values equal the bit count, plus an extension
 * that turns a length into an int.
 */
using System.ComponentModel;

namespace ObvaVex.Communication.CommMasterTypes
{
    [TypeConverter(typeof(ObvaVex.DescriptionEnumConverter))]
    public enum Bits
    {
        [System.ComponentModel.Description("7")]
        Bits_7 = 7,
        [System.ComponentModel.Description("8")]
        Bits_8 = 8,

        // Other names of the lengths above
        BITS_8 = Bits_8
    }

    public static class CommMasterTypesExtensions
    {
        /// <summary>
        /// BITS_8 has the same value as Bits_8, so it falls into the same case and gives 8. Any
        /// other value cast to Bits gives -1.
        /// </summary>
        public static int GetValue(this Bits bits)
        {
            switch (bits)
            {
                case Bits.Bits_7: return 7;
                case Bits.Bits_8: return 8;
            }
            return -1;
        }
    }
}
