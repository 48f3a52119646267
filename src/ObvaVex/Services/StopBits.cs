namespace ObvaVex.Services
{
    /// <summary>
    /// Stop bit counts whose values equal the count; Bits_1 and Bits_2 are aliases.
    /// </summary>
    public enum StopBits
    {
        One = 1,
        Two = 2,
        Bits_1 = One,
        Bits_2 = Two
    }
}
