/*
 * Result of fetching an extra info item; Ok is another name for Available.
 */
namespace ObvaVex.Communication.CommMasterTypes
{
    public enum ExtraInfoStatus
    {
        Available,
        NotAvailable,
        NotSupported,
        Ok = Available
    }
}
