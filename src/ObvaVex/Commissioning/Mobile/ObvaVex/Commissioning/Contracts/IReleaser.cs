/*
 * A single Release call that takes no arguments and returns nothing.
 */
namespace ObvaVex.Commissioning.Contracts
{
    public interface IReleaser
    {
        void Release();
    }
}
