namespace ObvaVex.Communication.CommMasterTypes
{
    /// <summary>
    /// Action performed by an online change
    /// </summary>
    public enum OnLineChangeAction
    {
        None,
        Add,
        Remove,
        Update
    }
}
