/*
 * A channel layered on a base channel. It adds header and footer sizes, address override and
 * execution delay.
 */
namespace ObvaVex.Communication
{
    public interface ICommChannel2ndLevel : ICommChannel
    {
        ICommChannel BaseChannel { get; }
        int HeaderSize { get; }
        int FooterSize { get; }

        int GetReceivedMessageSize();
        void SetExecutionDelay(int exeDelay);
        void OverrideAddress(int overrideAddress);

    }
}
