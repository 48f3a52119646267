namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Status of an alarm event, as the INT value of the alarm's status parameter.
    /// </summary>
    public enum AlarmStatus
    {
        /// <summary>
        /// The alarm has started.
        /// </summary>
        Active = 0,

        /// <summary>
        /// The alarm has ended.
        /// </summary>
        NotAcknowledged = 1,
    }
}
