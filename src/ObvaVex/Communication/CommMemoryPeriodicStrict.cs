/*
 * Times each monitoring pass to the device's periodic task counter. A pass waits for the counter
 * to change, reads the periodic areas, sends queued writes, then reads the counter again.
 * OnReading, OnWriting and OnDataReady report the counter and InSync between these steps. InSync
 * grows when the counter skipped a value while waiting or moved during the pass. Unlike in the
 * base class, any error raises OnError and ends the task.
 */
using ObvaVex.Utils;
using System;

namespace ObvaVex.Communication
{
    public class CommMemoryPeriodicStrict : CommMemoryPeriodic
    {
        public int InSync { get; private set; }
        public uint TaskCounter => taskCounter;

        public event EventHandler<CommMemoryPeriodicEventArgs> OnReading;
        public event EventHandler<CommMemoryPeriodicEventArgs> OnWriting;
        /// <summary>
        /// Hides the base event, which this class's loop never raises.
        /// </summary>
        public new event EventHandler<CommMemoryPeriodicEventArgs> OnDataReady;

        private ushort taskCounter;

        public CommMemoryPeriodicStrict(ICommMaster master) :
            base(master)
        {
        }

        protected override void DoMonitoring()
        {
            var errMsg = InitPeriodicMonitoring();
            initializationCompletedEvent.Set();
            if (!string.IsNullOrEmpty(errMsg))
            {
                SetError(errMsg);
                return;
            }

            InSync = 0;
            if (monitorSections.Count > 0)
            {
                ushort prevTaskCounter = 0;
                errMsg = master.GetMemoryStatusForPeriodic(out prevTaskCounter);
                if (!string.IsNullOrEmpty(errMsg))
                {
                    SetError(errMsg);
                    return;
                }

                while (true)
                {
                    errMsg = Monitor(prevTaskCounter);
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        SetError(errMsg);
                        return;
                    }

                    OnFirstMonitoringCompleted();

                    // The next pass waits for a change from the counter seen at the end of this
                    // one.
                    prevTaskCounter = taskCounter;
                }
            }
        }

        /// <summary>
        /// Counts the pass as out of sync if the counter moved while data was being read and
        /// written.
        /// </summary>
        private string CheckTaskCounter()
        {
            var prv = taskCounter;
            var errMsg = master.GetMemoryStatusForPeriodic(out taskCounter);
            if (taskCounter != prv)
            {
                InSync++;
            }
            return errMsg;
        }

        private string Monitor(ushort previousTaskCounter)
        {
            var errMsg = WaitForNewTaskCounter(previousTaskCounter);
            if (!string.IsNullOrEmpty(errMsg))
            {
                return errMsg;
            }

            OnReading?.Invoke(this, new CommMemoryPeriodicEventArgs(taskCounter, InSync));

            errMsg = GetMemoryForPeriodic();
            if (!string.IsNullOrEmpty(errMsg))
            {
                return errMsg;
            }

            OnWriting?.Invoke(this, new CommMemoryPeriodicEventArgs(taskCounter, InSync));

            // Queued writes go out right after the read; a WriteSections failure ends the task.
            errMsg = WriteSections();
            if (!string.IsNullOrEmpty(errMsg))
            {
                return errMsg;
            }

            errMsg = CheckTaskCounter();
            if (!string.IsNullOrEmpty(errMsg))
            {
                return errMsg;
            }

            OnDataReady?.Invoke(this, new CommMemoryPeriodicEventArgs(taskCounter, InSync));

            return errMsg;
        }

        /// <summary>
        /// Polls the master with no pause until the counter differs from previousTaskCounter.
        /// </summary>
        private string WaitForNewTaskCounter(ushort previousTaskCounter)
        {
            string errMsg;
            do
            {
                errMsg = master.GetMemoryStatusForPeriodic(out taskCounter);
                if (!string.IsNullOrEmpty(errMsg))
                {
                    return errMsg;
                }
            } while (taskCounter == previousTaskCounter);

            // The ushort difference wraps, so a move from 65535 to 0 counts as a step of 1, while
            // a move from 10 to 12 skipped a value and raises InSync.
            if ((ushort)(taskCounter - previousTaskCounter) > 1)
            {
                InSync++;
            }

            return errMsg;
        }

        public class CommMemoryPeriodicEventArgs : EventArgs
        {
            public ushort TaskCounter;
            public int InSync;

            public CommMemoryPeriodicEventArgs(ushort taskCounter, int inSync)
            {
                TaskCounter = taskCounter;
                InSync = inSync;
            }
        }
    }
}
