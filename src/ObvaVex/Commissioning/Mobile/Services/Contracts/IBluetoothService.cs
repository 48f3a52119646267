/*
 * A single parameterless Enable method that returns nothing.
 */
namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    public interface IBluetoothService
    {
        void Enable();
    }
}
