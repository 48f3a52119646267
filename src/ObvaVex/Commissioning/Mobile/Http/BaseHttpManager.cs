using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ObvaVex.Commissioning.Mobile.Http
{
    /// <summary>
    /// This class provides an abstraction of the descendent HTTP managers: while monitoring it
    /// periodically writes the pending sections and reads the monitored ones, so that the
    /// watches owning the sections receive the new values.
    /// </summary>
    public abstract class BaseHttpManager : DisposableEntity
    {
        #region Fields

        private readonly List<HttpSection> readSections = new List<HttpSection>(); // sections read at each polling cycle
        private readonly Queue<HttpSection> writeSections = new Queue<HttpSection>(); // sections waiting to be written

        private CancellationTokenSource cTokenDoMonitoring;
        private Task monitorTask;

        private bool firstMonitoring = false;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the maximum number of sections read by a single request.
        /// </summary>
        protected abstract int MaxReadCount { get; }

        /// <summary>
        /// Gets the maximum number of sections written in a polling cycle.
        /// </summary>
        protected abstract int MaxWriteCount { get; }

        /// <summary>
        /// Gets the minimum duration of a polling cycle, in milliseconds.
        /// </summary>
        protected abstract int MinPollingDelay { get; }

        /// <summary>
        /// Gets or sets the action performed when the monitoring starts, before the first polling cycle.
        /// </summary>
        public Action OnStartMonitoring { get; set; }

        /// <summary>
        /// Gets or sets the action performed when the monitoring is stopped.
        /// </summary>
        public Action OnStopMonitoring { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Event that occurs when the monitored sections cannot be read.
        /// </summary>
        public event EventHandler ConnectionLost;

        /// <summary>
        /// Event called when the first montioring has been completed
        /// </summary>
        public event EventHandler FirstMonitoringCompleted
        {
            add
            {
                firstMonitoring = true;
                firstMonitoringCompleted += value;
            }

            remove
            {
                firstMonitoringCompleted -= value;
            }
        }

        private event EventHandler firstMonitoringCompleted;

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Reads the value of a section from the controller.
        /// </summary>
        /// <param name="section">The section, whose value is set.</param>
        /// <returns>True if the value was read, otherwise false.</returns>
        public abstract Task<bool> ReadSection(HttpSection section);

        /// <summary>
        /// Reads the values of the sections from the controller, in a single request.
        /// </summary>
        /// <param name="sections">The sections, whose values are set.</param>
        /// <returns>True if the values were read, otherwise false.</returns>
        public abstract Task<bool> ReadSections(IEnumerable<HttpSection> sections);

        /// <summary>
        /// Writes the value of a section to the controller.
        /// </summary>
        /// <param name="section">The section to write.</param>
        /// <returns>True if the value was written, otherwise false.</returns>
        public abstract Task<bool> WriteSection(HttpSection section);

        #endregion

        #region Public Methods

        public void AddReadSection(HttpSection section)
        {
            lock (readSections)
            {
                if (readSections.Contains(section)) return;
                readSections.Add(section);
            }
        }

        public void RemoveReadSection(HttpSection section)
        {
            lock (readSections)
            {
                readSections.Remove(section);
            }
        }

        public void AddWriteSection(HttpSection section)
        {
            lock (writeSections)
            {
                writeSections.Enqueue(section);
            }
        }

        public void StartMonitoring()
        {
            lock (SyncRoot)
            {
                if (monitorTask != null) return;

                cTokenDoMonitoring = new CancellationTokenSource();
                CancellationToken token = cTokenDoMonitoring.Token;
                monitorTask = TaskUtils.DoAction(() => DoMonitoring(token), token, GetType().Name);
            }
        }

        public void StopMonitoring()
        {
            lock (SyncRoot)
            {
                if (monitorTask == null) return;

                cTokenDoMonitoring.Cancel();
                monitorTask = null;
            }

            OnStopMonitoring?.Invoke();
        }

        #endregion

        #region Protected Method(s)

        protected void OnFirstMonitoringCompleted()
        {
            if (firstMonitoring)
            {
                firstMonitoring = false;
                firstMonitoringCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Private Methods

        private void DoMonitoring(CancellationToken token)
        {
            OnStartMonitoring?.Invoke();

            while (!token.IsCancellationRequested)
            {
                DateTime cycleStart = DateTime.Now;

                WritePendingSections(token);

                if (!ReadMonitoredSections(token))
                {
                    if (!token.IsCancellationRequested)
                    {
                        ConnectionLost?.Invoke(this, EventArgs.Empty);
                    }
                    return;
                }

                OnFirstMonitoringCompleted();

                TaskUtils.Delay(MinPollingDelay - (int)DateTime.Now.Subtract(cycleStart).TotalMilliseconds, token);
            }
        }

        private void WritePendingSections(CancellationToken token)
        {
            for (int count = 0; count < MaxWriteCount && !token.IsCancellationRequested; count++)
            {
                HttpSection section;
                lock (writeSections)
                {
                    if (writeSections.Count == 0) return;
                    section = writeSections.Dequeue();
                }

                WriteSection(section).Wait();
            }
        }

        private bool ReadMonitoredSections(CancellationToken token)
        {
            HttpSection[] sections;
            lock (readSections)
            {
                sections = readSections.ToArray();
            }

            for (int offset = 0; offset < sections.Length && !token.IsCancellationRequested;)
            {
                HttpSection[] chunk = sections.Skip(offset).Take(MaxReadCount).ToArray();

                if (!ReadSections(chunk).Result)
                {
                    return false;
                }

                offset += chunk.Length;
            }

            return true;
        }

        #endregion

        #region Overrides

        protected override void OnDispose()
        {
            StopMonitoring();
            base.OnDispose();
        }

        #endregion
    }
}
