namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    public interface IBluetootService
    {
        void Enable();
    }
}
