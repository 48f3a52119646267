/*
 * Index layout kept in header flag bits 4–5; 3 combines Random and Sequential.
 */
namespace Zalmerio.CCFile
{
    public enum IndexTableMode
    {
        None = 0,
        Random = 1,
        Sequential = 2,
        RandomAndSequential = 3
    }
}
