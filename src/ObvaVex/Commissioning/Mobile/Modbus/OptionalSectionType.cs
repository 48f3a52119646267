/*
 * Section layout variants: two v2 legacy kinds with values 0 and 1, and five v3 kinds with values
 * 2 to 6.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public enum OptionalSectionType
    {
        v2_Legacy_PJ_Boot = 0,
        v2_Legacy_PJ_Firmware = 1,
        v3_Standard = 2,
        v3_Applica = 3,
        v3_ACU_BCU = 4,
        v3_cpCO = 5,
        v3_pCO = 6
    }
}
