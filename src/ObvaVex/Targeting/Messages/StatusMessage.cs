namespace ObvaVex.Targeting.Messages
{
    /// <summary>
    /// Message sent through the Messenger to show a text, and optionally a target status, in the
    /// status bar.
    /// </summary>
    public class StatusMessage
    {
        #region Properties

        /// <summary>
        /// Gets a message that clears the status bar.
        /// </summary>
        public static StatusMessage Empty { get; } = new StatusMessage(string.Empty, null);

        /// <summary>
        /// Gets the text to show.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Gets the target status to show; null leaves no status.
        /// </summary>
        public TargetStatus? Status { get; }

        /// <summary>
        /// Gets if the text reports an error.
        /// </summary>
        public bool IsError { get; }

        /// <summary>
        /// Gets if the text reports an operation still in progress.
        /// </summary>
        public bool IsBusy { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a message with a target status.
        /// </summary>
        /// <param name="message">The <see cref="Message"/> text.</param>
        /// <param name="status">The <see cref="Status"/> value.</param>
        public StatusMessage(string message, TargetStatus? status)
        {
            this.Message = message;
            this.Status = status;
        }

        /// <summary>
        /// Creates a message without target status.
        /// </summary>
        /// <param name="message">The <see cref="Message"/> text.</param>
        /// <param name="isError">The <see cref="IsError"/> value.</param>
        /// <param name="isBusy">The <see cref="IsBusy"/> value.</param>
        public StatusMessage(string message, bool isError, bool isBusy)
        {
            this.Message = message;
            this.IsError = isError;
            this.IsBusy = isBusy;
        }

        #endregion
    }
}
