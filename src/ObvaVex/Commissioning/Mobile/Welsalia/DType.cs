/*
 * Value data types: INT is 0, REAL is 1, BOOL is 2 and STRING is 3.
 */
namespace ObvaVex.Commissioning.Mobile.Welsalia
{
    public enum DType
    {
        INT,
        REAL,
        BOOL,
        STRING
    }
}
