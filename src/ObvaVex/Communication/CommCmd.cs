/*
 * Holds one queued command: its id, its input data, a caller-supplied result buffer with its
 * expected size, an error code, a timeout and an optional target address. Executed is an
 * auto-reset wait handle that starts unsignaled. Whoever sets it releases one waiter, and it then
 * resets. Priority is stored as an integer and read back as a priority band.
 */
using System;
using System.Threading;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Communication command.
    /// </summary>
    public class CommCmd : IDisposable
    {
        public Commands Id;
        public byte[] Data;
        /// <summary>
        /// Buffer supplied by the creator. ResultSize is stored alongside it rather than derived
        /// from its length.
        /// </summary>
        public byte[] Result;
        public int ResultSize;
        public int Error;
        public EventWaitHandle Executed;
        public bool Executing;
        public int _priority;
        /// <summary>
        /// The getter maps the stored number by bands of ten: below 10 is Lowest, 10–19
        /// BelowNormal, 20–29 Normal, 30–39 AboveNormal, and 40 or more Highest. A stored 25 reads
        /// back Normal, and a negative value reads Lowest.
        /// </summary>
        public CommCmdPriority Priority
        {
            get
            {
                if (_priority < 10)
                {
                    return CommCmdPriority.Lowest;
                }
                else if (_priority >= 10 && _priority < 20)
                {
                    return CommCmdPriority.BelowNormal;
                }
                else if (_priority >= 20 && _priority < 30)
                {
                    return CommCmdPriority.Normal;
                }
                else if (_priority >= 30 && _priority < 40)
                {
                    return CommCmdPriority.AboveNormal;
                }
                else
                {
                    return CommCmdPriority.Highest;
                }
            }
            set
            {
                // Stores the enum's numeric value. Reading it back returns whichever band that
                // number falls into.
                _priority = (int)value;
            }
        }
        public bool CompactCmd;
        public int TimeoutMs;

        // If >= 0, the command will be sent to the desired address.
        public int OverrideAddress = -1;

        public CommCmd(Commands id, byte[] data, byte[] result, int resultSize,
            CommCmdPriority priority, bool compactCmd, int timeoutMs)
        {
            Id = id;
            Data = data;
            Result = result;
            ResultSize = resultSize;
            Priority = priority;
            Executed = new AutoResetEvent(false);
            Executing = false;
            CompactCmd = compactCmd;
            Error = 0;
            TimeoutMs = timeoutMs;
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // Safe to call twice: Executed is nulled after disposal, so later calls skip it. Code
            // that waits on Executed must not run after Dispose.
            if (Executed != null)
            {
                Executed.Dispose();
                Executed = null;
            }
        }
    }
}
