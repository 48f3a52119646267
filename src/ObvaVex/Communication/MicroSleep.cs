using System.Diagnostics;
using System.Threading;

namespace ObvaVex.Services
{
    /// <summary>
    /// Sleeps for a given number of microseconds
    /// </summary>
    public static class MicroSleep
    {
        /// <summary>
        /// Blocks the current thread for the given microseconds: whole milliseconds are slept,
        /// the rest is spun.
        /// </summary>
        public static void Sleep(long microseconds)
        {
            var stopwatch = Stopwatch.StartNew();
            if (microseconds >= 1000)
                Thread.Sleep((int)(microseconds / 1000));
            while (stopwatch.ElapsedTicks * 1000000L / Stopwatch.Frequency < microseconds)
                Thread.SpinWait(10);
        }
    }
}
