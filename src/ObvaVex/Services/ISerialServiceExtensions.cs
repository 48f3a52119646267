/*
 * Converts StopBits to a count of stop bits: One gives 1, Two gives 2, and any other value gives
 * -1.
 */
namespace ObvaVex.Services
{
    public static class ISerialServiceExtensions
    {
        public static int GetValue(this StopBits stopBits)
        {
            switch (stopBits)
            {
                case StopBits.One:
                    return 1;
                case StopBits.Two:
                    return 2;
                default:
                    return -1;
            }
        }
    }
}
