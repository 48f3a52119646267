using System.Diagnostics;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Stopwatch that also tells the elapsed time in microseconds
    /// </summary>
    public class MicroStopwatch : Stopwatch
    {
        /// <summary>
        /// Gets the elapsed time in microseconds
        /// </summary>
        public long ElapsedMicroseconds
        {
            get { return ElapsedTicks * 1000000L / Frequency; }
        }
    }
}
