/*
 * Event log header: base header fields plus the last sample index.
 */
namespace ObvaVex.Targeting.DataLogs.Headers
{
    public class EventLogHeader : BaseLogHeader
    {
        public uint LastSampleIndex { get; set; }

        public EventLogHeader() : base()
        {

        }
    }
}
