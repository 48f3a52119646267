/*
 * Runs monitoring through a periodic read set up in the device, rather than one request per pass.
 * When the task starts, the read groups are snapshotted, packed into pages no larger than the
 * master's receive size, and registered as areas sent in chunks, each area costing 8 bytes of a
 * send. Each pass then fetches every page, joins the areas back into one buffer in section order,
 * and hands each group its slice. Errors go to OnError, and OnDataReady fires after every pass,
 * including failed ones.
 */
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaVex.Communication.CommMasterTypes;

namespace ObvaVex.Communication
{
    public class CommMemoryPeriodic : CommMemory
    {
        /// <summary>
        /// Target time in milliseconds from the start of one pass to the start of the next.
        /// </summary>
        public int Interval { get; set; } = DefaultInterval;
        private const int DefaultInterval = 1000;

        public event EventHandler OnDataReady;
        public event EventHandler<string> OnError;

        private SortedDictionary<ushort, PageInfo> pages;

        public CommMemoryPeriodic(ICommMaster master) :
            base(master)
        {
            // No gap is allowed between read sections, so merged groups cover only requested bytes
            // and no extra bytes are fetched in each periodic pass.
            maxHole = 0;
        }

        /// <summary>
        /// Setup runs once, and the area list is fixed from here on because the loop does not look
        /// at monitorUpdate. A setup error ends the task after OnError.
        /// </summary>
        protected override void DoMonitoring()
        {
            var errMsg = InitPeriodicMonitoring();
            initializationCompletedEvent.Set();
            if (!string.IsNullOrEmpty(errMsg))
            {
                SetError(errMsg);
                return;
            }

            maxHole = 0;
            // With no read sections the task ends right after setup.
            if (monitorSections.Count > 0)
            {
                while (true)
                {
                    var curTime = DateTime.Now;

                    errMsg = GetMemoryForPeriodic();
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        SetError(errMsg);
                    }

                    OnDataReady?.Invoke(this, new EventArgs());

                    OnFirstMonitoringCompleted();

                    // Waits only for what is left of Interval. Example: Interval 1000 and a 300 ms
                    // pass give a 700 ms wait; a pass of 1000 ms or more starts the next one at
                    // once.
                    var delay = Interval - (int)DateTime.Now.Subtract(curTime).TotalMilliseconds;
                    if (delay > 0)
                    {
                        TaskUtils.Delay(delay);
                    }

                }
            }
        }

        /// <summary>
        /// Refreshes the clones if the read sections changed, then registers them with the device.
        /// </summary>
        protected string InitPeriodicMonitoring()
        {
            lock (readSections)
            {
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

            var errMsg = SetMemoryAreasForPeriodic();
            if (!string.IsNullOrEmpty(errMsg))
            {
                return errMsg;
            }

            return null;
        }

        /// <summary>
        /// Registers the areas in three steps. Pages are bounded by the receive size. The total
        /// area count goes to InitMemoryAreasForPeriodic, whose failure is reported as a
        /// not-enough-memory error. The area list is then sent in chunks bounded by the send size.
        /// </summary>
        protected string SetMemoryAreasForPeriodic()
        {
            var taskPageSize = (uint)master.GetMaxReceiveSize(FunctionType.FSettingsMemoryAreas);
            pages = CreatePages(monitorSections, taskPageSize);
            var memoryUsage = pages.Sum(p => (long)p.Value.TotalSections);
            var errMsg = master.InitMemoryAreasForPeriodic((ushort)(memoryUsage), taskPageSize);
            if (!string.IsNullOrEmpty(errMsg))
            {
                return CommErr.GetErrDescr(Err.Memory_UnableSetMemoryAreasNotEnoughMemory);
            }

            ushort index = 0, firstSectionIndex = 0;
            uint end = 0;
            var sendPageSize = master.GetMaxSendSize(FunctionType.FSettingsMemoryAreas);
            var sectionsChunk = new List<MemorySectionInfo>();
            foreach (var curPage in pages.Values)
            {
                foreach (var section in curPage.GetSections())
                {
                    // Example with a send size of 20: two areas use 16 bytes and a third would
                    // need 24. So the first two are sent at index 0, and a new chunk starts with
                    // the third at index 2.
                    if (end + 8 > sendPageSize)
                    {
                        errMsg = master.SetMemoryAreasForPeriodic(firstSectionIndex, sectionsChunk);
                        if (!string.IsNullOrEmpty(errMsg))
                        {
                            return errMsg;
                        }
                        end = 0;
                        sectionsChunk = new List<MemorySectionInfo>();
                        sectionsChunk.Add(section);
                        end += 8;
                        firstSectionIndex = index;
                        index++;
                    }
                    else
                    {
                        sectionsChunk.Add(section);
                        end += 8;
                        index++;
                    }
                }
                errMsg = master.SetMemoryAreasForPeriodic(firstSectionIndex, sectionsChunk);
                if (!string.IsNullOrEmpty(errMsg))
                {
                    return errMsg;
                }
            }
            return null;
        }

        /// <summary>
        /// Cuts the combined buffer into consecutive slices by section size and gives every section
        /// the same timestamp. Example: sections of 4 and 2 bytes take bytes 0-3 and 4-5. On error,
        /// no section is updated.
        /// </summary>
        protected string GetMemoryForPeriodic()
        {
            var errMsg = GetMemoryForPeriodic(out var data);
            if (string.IsNullOrEmpty(errMsg))
            {
                var time = DateTime.Now;
                var pos = 0;
                for (int i = 0; i < monitorSections.Count; i++)
                {
                    var section = monitorSections[i];
                    var sectionData = data.Slice(pos, (int)section.Size);
                    section.SetValue(sectionData, time);
                    pos += sectionData.Length;
                }
            }
            return errMsg;
        }

        protected void SetError(string err)
        {
            OnError?.Invoke(this, err);
        }

        /// <summary>
        /// Packs sections in order into pages of at most maxPageSize bytes, splitting a section
        /// that crosses a page boundary into two areas. FirstSectionIndex counts areas across all
        /// pages. Example with maxPageSize 100: a page holding 90 bytes and a 30-byte section give
        /// rest 20, so 10 bytes end this page and 20 start the next. The last page is always added,
        /// even when empty.
        /// </summary>
        protected static SortedDictionary<ushort, PageInfo> CreatePages(List<MemorySectionInfo> monitorSections, uint maxPageSize)
        {
            uint totalSize = 0;
            ushort firstSectionIndex = 0, index = 0;
            var pages = new SortedDictionary<ushort, PageInfo>();
            var page = new PageInfo(index, firstSectionIndex);
            totalSize = 0;
            foreach (var curSection in monitorSections)
            {
                if (totalSize + curSection.Size > maxPageSize)
                {
                    var rest = totalSize + curSection.Size - maxPageSize;
                    // rest equals the section size only when the current page is exactly full, so
                    // the whole section starts a new page.
                    if (rest == curSection.Size)
                    {
                        pages.Add(page.Index, page);
                        index++;
                        page = new PageInfo(index, firstSectionIndex);
                        page.AddSection(new MemorySectionInfo(curSection.Address, rest, curSection.Mask));
                        firstSectionIndex++;
                        totalSize = rest;
                    }
                    else
                    {
                        page.AddSection(new MemorySectionInfo(curSection.Address, curSection.Size - rest, curSection.Mask));
                        firstSectionIndex++;
                        pages.Add(page.Index, page);
                        index++;
                        page = new PageInfo(index, firstSectionIndex);
                        page.AddSection(new MemorySectionInfo(curSection.Address + curSection.Size - rest, rest, curSection.Mask));
                        firstSectionIndex++;
                        totalSize = rest;
                    }
                }
                else
                {
                    page.AddSection(curSection);
                    firstSectionIndex++;
                    totalSize += curSection.Size;
                }
            }
            pages.Add(page.Index, page);
            return pages;
        }

        /// <summary>
        /// Fetches each page by its first area index and total size, cuts the reply into per-area
        /// pieces and joins them in page order. Because the areas follow the sections in order, the
        /// result matches the sections laid end to end. A failed page returns its error with an
        /// empty buffer.
        /// </summary>
        private string GetMemoryForPeriodic(out byte[] memory)
        {
            var memories = new List<byte[]>();
            var totalBytes = 0;
            var totalMemoryLength = 0;
            memory = new byte[0];
            foreach (var curPage in pages.Values)
            {
                var errMsg = master.GetMemoryForPeriodic(curPage.FirstSectionIndex, curPage.TotalSize, out byte[] internalMem);
                if (!string.IsNullOrEmpty(errMsg))
                {
                    return errMsg;
                }

                totalBytes = 0;
                foreach (var curSection in curPage.GetSections())
                {
                    var myMemory = new byte[curSection.Size];
                    Buffer.BlockCopy(internalMem, totalBytes, myMemory, 0, (int)curSection.Size);
                    memories.Add(myMemory);
                    totalBytes += myMemory.Length;
                    totalMemoryLength += myMemory.Length;
                }
            }

            memory = new byte[totalMemoryLength];
            totalBytes = 0;
            foreach (var curMemPart in memories)
            {
                Buffer.BlockCopy(curMemPart, 0, memory, totalBytes, curMemPart.Length);
                totalBytes += curMemPart.Length;
            }

            return null;
        }

        /// <summary>
        /// Because PageInfo is a struct, CreatePages stores each page in the dictionary only after
        /// its last AddSection, so the stored copy carries the final totals. The section list
        /// itself is shared between copies.
        /// </summary>
        protected struct PageInfo
        {
            public ushort Index, FirstSectionIndex;
            public uint TotalSize, TotalSections;
            private List<MemorySectionInfo> sections;

            public PageInfo(ushort index, ushort firstSectionIndex)
            {
                Index = index;
                FirstSectionIndex = firstSectionIndex;
                TotalSize = 0;
                TotalSections = 0;
                sections = new List<MemorySectionInfo>();
            }

            public void AddSection(MemorySectionInfo section)
            {
                sections.Add(section);
                TotalSections++;
                TotalSize += section.Size;
            }

            public IEnumerable<MemorySectionInfo> GetSections()
            {
                return sections;
            }
        }
    }
}
