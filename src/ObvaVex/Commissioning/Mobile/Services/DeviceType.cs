/*
 * Device families with implicit values, where NONE is 0 and UNKNOWN is 1, so inserting a member
 * renumbers every later one.
 */
namespace ObvaVex.Commissioning.Mobile.Services
{
    public enum DeviceType
    {
        NONE,
        UNKNOWN,
        PJ,
        ACU,
        BCU,
        HEOS,
        CPCO,
        CPCO_WEB_API,
        PCO,
        PGDX,
        TR3x300,
        TR3x500,
        TR3x700,
        TR30GW,
        PCOnano,
        PCOmidi
    }
}
