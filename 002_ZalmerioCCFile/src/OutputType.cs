namespace Zalmerio.CCFile
{
    public enum OutputType
    {
        Bin = 0,
        Export = 1
    }
}
