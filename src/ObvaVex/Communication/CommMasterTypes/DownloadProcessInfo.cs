/*
 * Read-only progress report passed to OnDownloadProcessDelegate. Each constructor sets the status
 * plus at most one of a message or an amount.
 */
namespace ObvaVex.Communication.CommMasterTypes
{
    public class DownloadProcessInfo
    {
        public readonly int Amount;
        public readonly string Message;
        public readonly DownloadStatus Status;

        /// <summary>
        /// Fields that are not given keep their defaults: Amount is 0 and Message is null.
        /// </summary>
        public DownloadProcessInfo(DownloadStatus status)
        {
            Status = status;
        }
        public DownloadProcessInfo(DownloadStatus status, string message) : this(status)
        {
            Message = message;
        }
        public DownloadProcessInfo(DownloadStatus status, int amount) : this(status)
        {
            Amount = amount;
        }
    }
}
