/*
 * A single Initialize call that takes no arguments and returns nothing.
 */
namespace ObvaVex.Commissioning.Contracts
{
    public interface IInitializer
    {
        void Initialize();
    }
}
