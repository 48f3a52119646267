using System.Linq;

namespace ObvaVex.Targeting.DataLogs
{
    /// <summary>
    /// Callback used to read log data from device
    /// </summary>
    /// <param name="offset"></param>
    /// <param name="size"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public delegate string ReadLogData( uint offset, uint size, out byte[] data );
}
