namespace ObvaVex.Communication
{
    /// <summary>
    /// Priority of a communication command
    /// </summary>
    public enum CommCmdPriority
    {
        Lowest = 0,
        BelowNormal = 10,
        Normal = 20,
        AboveNormal = 30,
        Highest = 40
    }
}
