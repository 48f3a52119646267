namespace ObvaVex.Services
{
    /// <summary>
    /// Serial parity settings; No is another name for None.
    /// </summary>
    public enum Parity
    {
        None,
        Odd,
        Even,
        No = None
    }
}
