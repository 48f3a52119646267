namespace Zalmerio.CCFile
{
    public enum VerifyMode
    {
        None = 0,
        Crc16 = 1
    }
}
