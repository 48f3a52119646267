// The listeners of 006's NFC and network state receivers, which no folder defines.
namespace ObvaVex.Commissioning.Mobile.Droid.Receivers
{
    public interface INFCStateReceiverListner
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
