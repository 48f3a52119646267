/// <summary>
/// Reads Endianness by integer: 1 or less counts as big-endian, odd values as swapped.
/// </summary>
internal static class EnumExtensions
{
    public static bool IsBigEndian(this ObvaVex.Targeting.Endianness endianness)
    {
        return (int)endianness <= 1;
    }

    public static bool IsSwapped(this ObvaVex.Targeting.Endianness endianness)
    {
        return (int)endianness % 2 == 1;
    }
}
