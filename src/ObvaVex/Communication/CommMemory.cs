/*
 * Keeps a device memory image in sync through an ICommMaster. Callers register read sections,
 * which are merged into CompositeSectionInfo groups covering nearby addresses, and queue write
 * sections, which WriteSections merges and sends in bulk. ActiveMonitoring starts a background
 * task running DoMonitoring. Each pass of that task reads clones of the read groups with one
 * GetMemoryMulti call and then pauses 500 ms. The clones share the caller's section objects, so
 * values land in them directly. Every master call returns an error string, where null or empty
 * means success.
 */
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ObvaVex.Communication.CommMasterTypes;

namespace ObvaVex.Communication
{
    public class CommMemory : DisposableEntity
    {
        #region Properties
        /// <summary>
        /// Pause in milliseconds between the end of one monitoring pass and the start of the next,
        /// so the time a pass takes adds to it.
        /// </summary>
        private const int MONITORING_INTERVAL = 500;

        #endregion

        #region  Fields
        /// <summary>
        /// Cancellation source for the current monitoring task. A new one is created on every
        /// start, so DoMonitoring copies it to a local before looping and keeps watching its own
        /// source after a restart.
        /// </summary>
        private CancellationTokenSource cTokenDoMonitoring;
        /// <summary>
        /// Largest gap in bytes allowed between two read sections for them to share one group, so
        /// one request can also read up to 8 unrequested bytes between them. RemoveSectionAndSplit
        /// also uses it as its threshold for splitting a group.
        /// </summary>
        private const int MAX_SECTION_HOLE = 8;

        protected ICommMaster master;
        protected Task monitorTask;
        /// <summary>
        /// Set whenever readSections changes so the monitoring loop rebuilds its clones on its next
        /// pass; it is read and cleared under the readSections lock.
        /// </summary>
        protected bool monitorUpdate;

        /// <summary>
        /// Read groups. ContainsSection and RemoveSection stop scanning at the first group that
        /// starts past the section, so they rely on ascending address order.
        /// </summary>
        protected readonly List<CompositeSectionInfo> readSections = new List<CompositeSectionInfo>();
        /// <summary>
        /// Queued writes not yet sent. WriteSections empties it and puts every section back if
        /// sending fails.
        /// </summary>
        protected readonly List<CompositeSectionInfo> writeSections = new List<CompositeSectionInfo>();
        /// <summary>
        /// Clones of the read groups, touched only by the monitoring loop, so a pass reads the
        /// device without holding the readSections lock.
        /// </summary>
        protected readonly List<MemorySectionInfo> monitorSections = new List<MemorySectionInfo>();

        /// <summary>
        /// Manual-reset event. StartMonitoring resets it, and the monitoring task sets it once it
        /// has begun, or once setup has finished in subclasses. WaitInitializationCompleted blocks
        /// on it.
        /// </summary>
        protected EventWaitHandle initializationCompletedEvent = new ManualResetEvent(false);
        #endregion

        #region Events
        private EventHandler firstMonitoringCompleted;
        private bool firstMonitoring;
        /// <summary>
        /// Subscribing arms the one-shot flag, so handlers run once after the next completed pass.
        /// Subscribing again re-arms it.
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

        #endregion

        #region Init
        /// <summary>
        /// Gap passed to AddSection for read sections; subclasses can lower it, for example to 0 to
        /// allow no gap.
        /// </summary>
        protected uint maxHole = MAX_SECTION_HOLE;

        public CommMemory(ICommMaster master)
        {
            this.master = master;
        }

        /// <summary>
        /// Stops the monitoring task before the base class releases its resources.
        /// </summary>
        protected override void OnDispose()
        {
            StopMonitoring();
            base.OnDispose();
        }


        #endregion

        #region Methods
        public void ActiveMonitoring()
        {
            StartMonitoring();
        }

        public void DeactiveMonitoring()
        {
            StopMonitoring();
        }

        /// <summary>
        /// Merges the section into the read groups allowing a gap of maxHole bytes, and flags the
        /// monitoring loop to rebuild its clones.
        /// </summary>
        public void AddReadSection(MemorySectionInfo section)
        {
            lock (readSections)
            {
                AddSection(readSections, section, false, maxHole);
                monitorUpdate = true;
            }
        }

        /// <summary>
        /// With gap 0 and the bit/byte check on, byte sections merge only when they overlap a group
        /// or start right at its end. Masked sections merge only with masked sections at the same
        /// address.
        /// </summary>
        public void AddWriteSection(MemorySectionInfo section)
        {
            lock (writeSections)
            {
                AddSection(writeSections, section, true, 0);
            }
        }

        public void ClearReadSections()
        {
            lock (readSections)
            {
                readSections.Clear();
                monitorUpdate = true;
            }
        }

        /// <summary>
        /// Matches by reference rather than by address and size, so an equal but distinct section
        /// object is not found.
        /// </summary>
        public bool ContainsReadSection(MemorySectionInfo section)
        {
            lock (readSections)
            {
                return ContainsSection(readSections, section);
            }
        }
        /// <summary>
        /// Reads the section at once, outside the monitoring loop, and stamps it with the current
        /// time. On error the section is left unchanged.
        /// </summary>
        public bool ReadSection(MemorySectionInfo section)
        {
            byte[] data;
            if (string.IsNullOrEmpty(master.GetMemory(section.Address, section.Size, out data)))
            {
                section.SetValue(data, DateTime.Now);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the groups under the lock and reads them afterwards, so slow device reads do not
        /// block adding or removing sections.
        /// </summary>
        public bool ReadSections()
        {
            List<CompositeSectionInfo> sections;
            lock (readSections)
            {
                sections = readSections.ToList();
            }
            return ReadSections(sections);
        }

        /// <summary>
        /// Returns false at the first failure and leaves later sections unread; an empty sequence
        /// returns true.
        /// </summary>
        public bool ReadSections(IEnumerable<MemorySectionInfo> sections)
        {
            foreach (var section in sections)
            {
                if (!ReadSection(section))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes immediately instead of queueing. Masked sections go through the multi bit-write
        /// call as a one-item list. Read groups are not updated here, unlike in WriteSections.
        /// </summary>
        public bool WriteSection(MemorySectionInfo section)
        {
            if (section.HasMask)
            {
                return string.IsNullOrEmpty(master.SetMemoryBitMulti(new List<MemorySectionInfo>(new[] { section })));
            }
            else
            {
                return string.IsNullOrEmpty(master.SetMemory(section.Address, section.Size, section.Data));
            }
        }

        /// <summary>
        /// Removing may split the group in two when the removed section leaves a gap wider than 8
        /// bytes.
        /// </summary>
        public void RemoveReadSection(MemorySectionInfo section)
        {
            lock (readSections)
            {
                RemoveSection(readSections, section);
                monitorUpdate = true;
            }
        }

        /// <summary>
        /// A timeout of -1 waits indefinitely. The WaitOne result is discarded, so the caller
        /// cannot tell a timeout from completion.
        /// </summary>
        public void WaitInitializationCompleted(int timeout = -1)
        {
            initializationCompletedEvent.WaitOne(timeout);
        }

        /// <summary>
        /// Sends all queued writes in two calls: byte sections first, then masked sections, and the
        /// second call runs only if the first succeeded. On failure every original section goes
        /// back into the queue for the next call. On success the written bytes are copied into the
        /// read groups, so readers see them before the next monitoring pass. Returns null when
        /// nothing is queued.
        /// </summary>
        public string WriteSections()
        {
            // Quick check done outside the lock; a write queued just after it is sent on the next
            // call.
            if ((writeSections == null) || (writeSections.Count == 0))
            {
                return null;
            }

            List<CompositeSectionInfo> currentSections;
            // The queue is taken and cleared under the lock, so writes queued while this batch is
            // being sent start a new batch.
            lock (writeSections)
            {
                currentSections = new List<CompositeSectionInfo>(writeSections);
                writeSections.Clear();
            }

            List<MemorySectionInfo> sections = new List<MemorySectionInfo>();
            List<MemorySectionInfo> bitSections = new List<MemorySectionInfo>();
            foreach (var curSection in currentSections)
            {
                if (curSection.HasMask)
                {
                    bitSections.Add(curSection);
                }
                else
                {
                    sections.Add(curSection);
                }
            }

            var errMsg = master.SetMemoryMulti(sections);
            if (string.IsNullOrEmpty(errMsg))
            {
                errMsg = master.SetMemoryBitMulti(bitSections);
            }

            if (!string.IsNullOrEmpty(errMsg))
            {
                lock (writeSections)
                {
                    // Re-adds the single member sections rather than the groups, so they merge
                    // again with anything queued while this batch was being sent.
                    foreach (var section in currentSections)
                    {
                        foreach (var pending in section.Sections)
                        {
                            AddSection(writeSections, pending, true, 0);
                        }
                    }
                }
                return errMsg;
            }

            // One timestamp is used for the whole batch.
            var time = DateTime.Now;
            foreach (var section in currentSections)
            {
                lock (readSections)
                {
                    UpdateSection(readSections, section, time);
                }
            }
            return errMsg;
        }

        /// <summary>
        /// Places newSection in the first group it fits and keeps the groups ordered by address.
        /// Example with maxHole 8: a group at 100 of size 4 ends at 104. A section at 110 of size 2
        /// does not start past 104 + 8, so it joins, and the group becomes 100 to 112. A following
        /// group starting at 118 is then within 8 bytes of 112 and is absorbed. A section that fits
        /// no group becomes a new group at the end.
        /// </summary>
        protected static void AddSection(List<CompositeSectionInfo> sections, MemorySectionInfo newSection, bool checkCompatibilityBitByte = false, uint maxHole = MAX_SECTION_HOLE)
        {
            var added = false;
            for (int i = 0; i < sections.Count; i++)
            {
                var curSection = sections[i];
                // The section starts beyond this group plus the allowed gap, so the next group is
                // tried.
                if (newSection.Address > curSection.Address + curSection.Size + maxHole)
                    continue;

                // In write mode, byte and bit sections never share a group, and bit sections share
                // only with bit sections at the same address.
                if (checkCompatibilityBitByte && ((curSection.HasMask != newSection.HasMask) || (curSection.HasMask && (curSection.Address != newSection.Address))))
                    continue;

                if (newSection.Address < curSection.Address) //la seccion entra por el comienzo
                {
                    // Joins only if its end reaches within maxHole of the group's start; otherwise
                    // it goes before this group as a group of its own.
                    if (newSection.Address + newSection.Size > curSection.Address - maxHole)
                    {
                        curSection.AddSection(newSection);
                    }
                    else
                    {
                        sections.Insert(i, new CompositeSectionInfo(newSection));
                    }
                }
                else if (newSection.Address + newSection.Size <= curSection.Address + curSection.Size) //la seccion esta contenida en la agrupacion
                {
                    curSection.AddSection(newSection);
                }
                else //la seccion entra por el final
                {
                    curSection.AddSection(newSection);

                    // Looks for the next group without a mask; any masked groups in between are
                    // passed over.
                    var nextIndex = i + 1;
                    CompositeSectionInfo nextSection = null;
                    for (; nextIndex < sections.Count; nextIndex++)
                    {
                        if (!sections[nextIndex].HasMask)
                        {
                            nextSection = sections[nextIndex];
                            break;
                        }
                    }

                    if ((nextSection != null) && (newSection.Address + newSection.Size > nextSection.Address - maxHole)) //al crecer la seccion, se une con la seccion siguiente
                    {
                        // At most one following group is absorbed per call.
                        curSection.AddSections(nextSection.Sections);
                        sections.RemoveAt(nextIndex);
                    }
                }

                added = true;
                break;
            }

            if (!added)
            {
                sections.Add(new CompositeSectionInfo(newSection));
            }
        }

        /// <summary>
        /// Finds the group whose range holds the whole section, then asks that group for that exact
        /// object. The scan stops at the first group starting after the section.
        /// </summary>
        private static bool ContainsSection(List<CompositeSectionInfo> sections, MemorySectionInfo curSection)
        {
            for (int i = 0; i < sections.Count; i++)
            {
                var parentSection = sections[i];
                if (curSection.Address < parentSection.Address)
                {
                    break;
                }

                if (curSection.Address >= parentSection.Address && curSection.Address + curSection.Size <= parentSection.Address + parentSection.Size)
                {
                    return parentSection.ContainsSection(curSection);
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the group whose range holds the section's start and removes the section from it.
        /// Any members left beyond a gap become a new group inserted right after it. A group left
        /// empty is dropped.
        /// </summary>
        private static void RemoveSection(List<CompositeSectionInfo> sections, MemorySectionInfo oldSection, uint maxHole = 0)
        {

            for (int i = 0; i < sections.Count; i++)
            {
                var curSection = sections[i];

                //si el inicio y el fin de la seccion a borrar estan fuera de la seccion actual, no sigo intentando hacer nada
                if (oldSection.Address < curSection.Address && oldSection.Address + oldSection.Size < curSection.Address)
                {
                    break;
                }

                if (oldSection.Address >= curSection.Address && oldSection.Address < curSection.Address + curSection.Size)
                {
                    IList<MemorySectionInfo> beyondSections;
                    if (curSection.RemoveSectionAndSplit(oldSection, out beyondSections))
                    {
                        sections.Insert(i + 1, new CompositeSectionInfo(beyondSections));
                    }
                    if (!curSection.HasSections)
                    {
                        sections.RemoveAt(i);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Copies freshly written bytes into each read group whose range holds the written
        /// section's start. It then pushes the combined bytes back through SetValue so the matching
        /// members pick up the change. Example: a group at 100 of size 10 and a 4-byte write at 108
        /// give index 8. Only min(2, 4) = 2 bytes are copied; the rest lies outside this group.
        /// </summary>
        private static void UpdateSection(List<CompositeSectionInfo> sections, MemorySectionInfo section, DateTime time)
        {
            for (int j = 0; j < sections.Count; j++)
            {
                var curSection = sections[j];

                //si el inicio y el fin de la seccion a actualizar estan fuera de la seccion actual, no sigo intentando hacer nada
                if (section.Address < curSection.Address && section.Address + section.Size < curSection.Address)
                {
                    break;
                }

                if (section.Address >= curSection.Address && section.Address < curSection.Address + curSection.Size)
                {
                    var curData = curSection.Data;
                    var index = section.Address - curSection.Address;
                    // A masked write changes only the masked bits of one byte.
                    if (section.HasMask)
                    {
                        curData[index] = BytesUtils.SetBits(curData[index], section.Data[0], section.Mask);
                    }
                    else
                    {
                        var count = Math.Min((curSection.Address + curSection.Size) - section.Address, section.Data.Length);
                        Buffer.BlockCopy(section.Data, 0, curData, (int)index, (int)count);
                    }
                    curSection.SetValue(curData, time);
                }
            }
        }

        /// <summary>
        /// Signals initialization first, then loops until its own token is cancelled. Each pass
        /// rebuilds the clones if the read sections changed, reads all of them in one request, and
        /// gives each clone its own buffer from the reply. A failed read leaves the values as they
        /// were but still counts as a completed pass for FirstMonitoringCompleted.
        /// </summary>
        virtual protected void DoMonitoring()
        {
            var monitoringCts = cTokenDoMonitoring;
            initializationCompletedEvent.Set();
            while (!monitoringCts.IsCancellationRequested)
            {
                lock (readSections)
                {
                    // The clones share the caller's section objects, so the loop can read outside
                    // the lock and the values still reach the callers.
                    if (monitorUpdate)
                    {
                        monitorSections.Clear();
                        foreach (var section in readSections)
                        {
                            monitorSections.Add(section.Clone());
                        }
                        monitorUpdate = false;
                    }
                }

                if (monitorSections.Count > 0)
                {
                    List<byte[]> data;
                    var resp = master.GetMemoryMulti(monitorSections, out data);
                    var time = DateTime.Now;
                    if (string.IsNullOrEmpty(resp))
                    {
                        for (int i = 0; i < monitorSections.Count; i++)
                        {
                            monitorSections[i].SetValue(data[i], time);
                        }
                    }
                }
                OnFirstMonitoringCompleted();
                TaskUtils.Delay(MONITORING_INTERVAL, monitoringCts.Token);
            }
        }

        /// <summary>
        /// Starts a task only when none is running. It resets the event so waiters block until the
        /// new task begins, and it returns whether it started one.
        /// </summary>
        private bool StartMonitoring()
        {
            lock (SyncRoot)
            {
                if (monitorTask == null)
                {
                    initializationCompletedEvent.Reset();
                    cTokenDoMonitoring = new CancellationTokenSource();
                    monitorTask = TaskUtils.DoAction(DoMonitoring, cTokenDoMonitoring.Token, GetType().Name);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Cancels the loop and clears the task so a later start creates a new one; it does not
        /// wait for the old loop to finish.
        /// </summary>
        private void StopMonitoring()
        {
            lock (SyncRoot)
            {
                cTokenDoMonitoring?.Cancel();
                monitorTask = null;
            }
        }

        /// <summary>
        /// Disarms before invoking, so a handler that subscribes again re-arms the event for the
        /// following pass.
        /// </summary>
        protected void OnFirstMonitoringCompleted()
        {
            if (!firstMonitoring)
            {
                return;
            }

            firstMonitoring = false;
            firstMonitoringCompleted?.Invoke(this, EventArgs.Empty);
        }



        #endregion

        #region Subclass CompositeSectionInfo
        /// <summary>
        /// A group of member sections read or written as one range. Address and Size span from the
        /// lowest member start to the highest member end, and Mask is the OR of the member masks.
        /// The members stay the caller's own objects and are kept sorted.
        /// </summary>
        protected class CompositeSectionInfo : MemorySectionInfo
        {
            public override byte[] Data
            {
                get
                {
                    // Builds the range's bytes from the members on every read. Members with no
                    // data leave zeros, and masked members set only their masked bits of one byte.
                    var data = new byte[Size];
                    foreach (var curSection in sections)
                    {
                        if (curSection.Data != null)
                        {
                            var offset = curSection.Address - Address;
                            if (curSection.HasMask)
                            {
                                data[offset] = BytesUtils.SetBits(data[offset], curSection.Data[0], curSection.Mask);
                            }
                            else
                            {
                                Buffer.BlockCopy(curSection.Data, 0, data, (int)offset, (int)curSection.Size);
                            }
                        }
                    }
                    return data;
                }
            }

            public bool HasSections => sections.Count > 0;
            /// <summary>
            /// Returns a copy, so callers can enumerate it even while the list changes.
            /// </summary>
            public IEnumerable<MemorySectionInfo> Sections => sections.ToArray();

            private readonly List<MemorySectionInfo> sections = new List<MemorySectionInfo>();

            public CompositeSectionInfo(MemorySectionInfo section) :
                base(section.Address, section.Size, section.Mask)
            {
                sections.Add(section);
            }

            /// <summary>
            /// Starts empty at address 0 so that AddSections derives the real range from the list.
            /// </summary>
            public CompositeSectionInfo(IList<MemorySectionInfo> sections) :
                base(0, 0, 0xFF)
            {
                AddSections(sections);
            }

            /// <summary>
            /// Sorts on each add and recomputes the range only when the new section extends it or
            /// has a different mask.
            /// </summary>
            public void AddSection(MemorySectionInfo section)
            {
                sections.Add(section);
                sections.Sort();

                if (section.Address < Address || section.Address + section.Size > Address + Size || section.Mask != Mask)
                {
                    UpdateInfo();
                }
            }

            public void AddSections(IEnumerable<MemorySectionInfo> sections)
            {
                this.sections.AddRange(sections);
                this.sections.Sort();

                UpdateInfo();
            }

            /// <summary>
            /// The clone holds the same member objects, so values set on the clone reach the
            /// original members.
            /// </summary>
            public CompositeSectionInfo Clone()
            {
                return new CompositeSectionInfo(sections);
            }

            /// <summary>
            /// Stops at the first member that starts after the section, relying on the sorted
            /// order.
            /// </summary>
            public bool ContainsSection(MemorySectionInfo section)
            {
                for (int i = 0; i < sections.Count; i++)
                {
                    if (ReferenceEquals(sections[i], section))
                    {
                        return true;
                    }

                    if (sections[i].Address > section.Address)
                    {
                        break;
                    }
                }
                return false;
            }

            /// <summary>
            /// Removes oldSection while tracking the highest end among the members before it. If
            /// the next member starts more than 8 bytes past that end, it and everything after it
            /// move into beyondSections. Example: members at 100-104, the removed one at 106, and
            /// one at 120. The end is 104 and 120 &gt; 112, so the member at 120 is split off.
            /// Nothing splits when the removed section was the first member or was not found.
            /// </summary>
            public bool RemoveSectionAndSplit(MemorySectionInfo oldSection, out IList<MemorySectionInfo> beyondSections)
            {
                var index = 0;
                uint end = 0;
                beyondSections = null;
                for (; index < sections.Count; index++)
                {
                    var curSection = sections[index];
                    if (ReferenceEquals(curSection, oldSection))
                    {
                        sections.RemoveAt(index);
                        break;
                    }

                    var itemEnd = curSection.Address + curSection.Size;
                    if (end < itemEnd)
                    {
                        end = itemEnd;
                    }
                }

                if (end != 0 && sections.Count > index && sections[index].Address > end + MAX_SECTION_HOLE)
                {
                    beyondSections = sections.GetRange(index, sections.Count - index);
                    sections.RemoveRange(index, sections.Count - index);
                }

                UpdateInfo();

                return beyondSections != null;
            }

            /// <summary>
            /// Gives each member its slice of data, but calls a member's SetValue only when its
            /// value changed or it had no value; otherwise the member keeps its old timestamp.
            /// One-byte members compare only their masked bits. The group's own time and change
            /// notification always update.
            /// </summary>
            public override void SetValue(byte[] data, DateTime time)
            {
                foreach (var section in Sections)
                {
                    var offset = section.Address - Address;
                    if (section.Size == 1)
                    {
                        var newData = (byte)(data[offset] & section.Mask);
                        if ((section.Data == null) || ((byte)(section.Data[0] & section.Mask) != newData))
                        {
                            section.SetValue(new[] { newData }, time);
                        }
                    }
                    else
                    {
                        var newData = data.Slice((int)offset, (int)section.Size);
                        if ((section.Data == null) || !section.Data.SequenceEqual(newData))
                        {
                            section.SetValue(newData, time);
                        }
                    }
                }
                Time = time;
                OnDataChanged(Address, data, time);
            }

            /// <summary>
            /// An empty group resets to address 0, size 0 and mask 0xFF. Otherwise the start is the
            /// first member's address, which is valid because members are sorted. The mask ORs
            /// member masks until it reaches 0xFF.
            /// </summary>
            private void UpdateInfo()
            {
                if (sections.Count == 0)
                {
                    Address = 0;
                    Size = 0;
                    Mask = 0xFF;
                    return;
                }

                uint end = 0;
                byte mask = 0;
                foreach (var section in sections)
                {
                    var itemEnd = section.Address + section.Size;
                    if (end < itemEnd)
                    {
                        end = itemEnd;
                    }
                    if (mask != 0xFF)
                    {
                        mask |= section.Mask;
                    }
                }
                Address = sections[0].Address;
                Size = end - Address;
                Mask = mask;
            }
        }
        #endregion
    }
}
