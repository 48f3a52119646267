/*
 * Device family stored as a byte; SingleChip, zero, is the default.
 */
namespace ObvaVex.Targeting
{
    public enum DeviceFamily : byte
    {
        SingleChip = 0,
        Legacy = 1
    }
}
