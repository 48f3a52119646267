/*
 * Four byte-order variants numbered from zero; BigEndian is the default.
 */
namespace ObvaVex.Targeting
{
    public enum Endianness : int
    {
        BigEndian,
        BigEndianSwapped,
        LittleEndian,
        LittleEndianSwapped
    }
}
