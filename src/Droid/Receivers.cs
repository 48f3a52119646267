// The listeners of the Android part's NFC and network state receivers, which no folder defines.
namespace ObvaVex.Commissioning.Mobile.Droid.Receivers
{
    public interface INFCStateReceiverListener
    {
        void NFCAvailable();
        void NFCUnavailable();
    }

    public interface INetworkStateReceiverListener
    {
        void NetworkAvailable();
        void NetworkUnavailable();
    }
}
