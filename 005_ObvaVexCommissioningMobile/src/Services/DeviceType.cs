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
        PGDX
    }
}
