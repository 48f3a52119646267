namespace ObvaVex.Targeting.Messages
{
    /// <summary>
    /// Message sent through the Messenger when an operation happens on a target.
    /// </summary>
    public class TargetMessage
    {
        #region Properties

        /// <summary>
        /// Gets the operation.
        /// </summary>
        public TargetOperation Operation { get; }

        /// <summary>
        /// Gets the target the operation happens on; null when no target is active.
        /// </summary>
        public Target Target { get; }

        /// <summary>
        /// Gets or sets if a receiver asks the sender to cancel the operation.
        /// </summary>
        public bool CancelOperation { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="operation">The <see cref="Operation"/> value.</param>
        /// <param name="target">The <see cref="Target"/> instance.</param>
        public TargetMessage(TargetOperation operation, Target target)
        {
            this.Operation = operation;
            this.Target = target;
        }

        #endregion
    }
}
