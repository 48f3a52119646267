/*
 * Start modes that the master's LoadApp and StartApp calls take.
 */
namespace ObvaVex.Communication.CommMasterTypes
{
    public enum AppStartMode
    {
        Cold,
        Warm,
        Download
    }
}
