/*
 * Groups log records into contiguous byte ranges of device memory. A record index maps to
 * MemoryOffset + index × RecordSize, and AddRecord either extends a section whose start or end
 * touches that range or opens a new single-record section. Sections are only grown, never merged
 * or removed, so records arriving out of order can leave adjacent sections as separate entries.
 */
using ObvaVex.Targeting.DataLogs.Headers;
using System.Collections.Generic;
using System.Linq;

namespace ObvaVex.Targeting.DataLogs.Utils
{
    public class LogMemoryManager
    {
        public IEnumerable<LogMemorySection> Sections => sections;

        public uint MemoryOffset { get; }
        public uint RecordSize { get; }

        private readonly List<LogMemorySection> sections = new List<LogMemorySection>();

        public LogMemoryManager( uint memoryOffset, uint recordSize )
        {
            this.MemoryOffset = memoryOffset;
            this.RecordSize = recordSize;
        }

        public void AddRecord( uint recordIndex )
        {
            // E.g. MemoryOffset 100, RecordSize 8 and index 3 give offset 124, covering bytes 124
            // to 131.
            var offset = this.MemoryOffset + this.RecordSize * recordIndex;

            // Search for any section where this record could be added
            var section = this.Sections.FirstOrDefault( item => item.Offset == ( offset + this.RecordSize ) || offset == ( item.Offset + item.Size ) );

            // Only the first section touching either edge of the record is extended.
            if( section == null )
            {
                // Create a new section if the record does not match any section
                section = new LogMemorySection( recordIndex, offset, this.RecordSize );
                this.sections.Add( section );
            }
            else
            {
                section.AddRecord( recordIndex, offset, this.RecordSize );
            }
        }
    }

    public class LogMemorySection
    {
        public uint StartRecordIndex { get; private set; }
        public uint RecordsCount { get; private set; }

        public uint Offset { get; private set; }
        public uint Size { get; private set; }

        public LogMemorySection( uint index, uint offset, uint size )
        {
            this.StartRecordIndex = index;
            this.Offset = offset;
            this.Size = size;
            this.RecordsCount = 1;
        }

        public void AddRecord( uint index, uint offset, uint size )
        {
            // A record ending where the section starts is prepended: an 8-byte record at 116
            // before a section at 124 moves Offset to 116, adds 8 to Size and makes its index the
            // new start.
            if( this.Offset == ( offset + size ) )
            {
                this.Offset = offset;
                this.Size += size;
                this.StartRecordIndex = index;
                this.RecordsCount++;
            }
            else if( offset == ( this.Offset + this.Size ) )
            {
                // A record starting at the section end is appended; a record touching neither edge
                // changes nothing.
                this.Size += size;
                this.RecordsCount++;
            }
        }
    }
}
