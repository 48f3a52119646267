namespace ObvaVex.Communication
{
    /// <summary>
    /// Status of a communication channel connection
    /// </summary>
    public enum ConnectionStatus
    {
        Connected,
        Disconnected
    }
}
