namespace ObvaVex.Communication.CommMasterTypes
{
    /// <summary>
    /// The Result Values that can be read from an IDE semaphore
    /// </summary>
    public enum SemaphoreStates
    {
        /// <summary>
        /// An action has been performed and is still active
        /// </summary>
        Allowed,
        /// <summary>
        /// An action is in wait state trhough the number returned is the 
        /// number of other actions to wait for before this can be executed
        /// </summary>
        Wait,
        /// <summary>
        /// An action has been denied an error has occured or the semaphore has been
        /// freed
        /// </summary>
        Denied,
        /// <summary>
        /// No other action holds the semaphore: the action can move on
        /// </summary>
        Clear,
        /// <summary>
        /// Same as <see cref="Denied"/>: the semaphore has been freed
        /// </summary>
        Free = Denied,
        /// <summary>
        /// Same as <see cref="Wait"/>
        /// </summary>
        Busy = Wait
    }
}
