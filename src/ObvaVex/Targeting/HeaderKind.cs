/*
 * Header size choice of none, short or long; None is the default.
 */
namespace ObvaVex.Targeting
{
    public enum HeaderKind
    {
        None,
        Short,
        Long
    }
}
