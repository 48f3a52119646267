namespace ObvaVex.Communication
{
    /// <summary>
    /// Delegate called on disconnection
    /// </summary>
    public delegate string OnDisconnect();
}
