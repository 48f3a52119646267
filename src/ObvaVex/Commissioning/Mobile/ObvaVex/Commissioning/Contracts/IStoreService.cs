/*
 * A single NavigateToStore call that takes no arguments and returns nothing.
 */
namespace ObvaVex.Commissioning.Contracts
{
    public interface IStoreService
    {
        void NavigateToStore();
    }
}
