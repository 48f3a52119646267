/*
 * Zone is another name for DisplayName, so the two always hold one value.
 */
namespace ObvaVex.Utils
{
    public partial class PosixZoneInfo
    {
        public string Zone { get { return DisplayName; } set { DisplayName = value; } }
    }
}
