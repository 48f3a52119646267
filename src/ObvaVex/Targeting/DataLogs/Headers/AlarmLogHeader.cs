/*
 * Alarm log header adding no fields to the shared base header.
 */
namespace ObvaVex.Targeting.DataLogs.Headers
{
    public class AlarmLogHeader : BaseLogHeader
    {
        public AlarmLogHeader() : base()
        {
        }
    }
}
