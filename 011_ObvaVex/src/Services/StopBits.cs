namespace ObvaVex.Services
{
    public enum StopBits
    {
        One = 1,
        Two = 2
    }
}
