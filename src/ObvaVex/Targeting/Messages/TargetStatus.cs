namespace ObvaVex.Targeting.Messages
{
    /// <summary>
    /// Connection status of a target, as shown in the status bar.
    /// </summary>
    public enum TargetStatus
    {
        offline,
        online
    }
}
