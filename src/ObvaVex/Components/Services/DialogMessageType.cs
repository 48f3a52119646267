namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents all standard multiple types of a message box.
    /// </summary>
    public enum DialogMessageType
    {
        /// <summary>
        /// No standard icon.
        /// </summary>
        None = 0,
        /// <summary>
        /// Error icon.
        /// </summary>
        Error = 1,
        /// <summary>
        /// Question icon.
        /// </summary>
        Question = 2,
        /// <summary>
        /// Exclamation icon.
        /// </summary>
        Exclamation = 3,
        /// <summary>
        /// Warning icon.
        /// </summary>
        Warning = 4,
        /// <summary>
        /// Information icon.
        /// </summary>
        Information = 5,
        /// <summary>
        /// Same as <see cref="Error"/>.
        /// </summary>
        error = Error,
        /// <summary>
        /// Same as <see cref="Question"/>.
        /// </summary>
        question = Question,
        /// <summary>
        /// Same as <see cref="Warning"/>.
        /// </summary>
        warning = Warning,
        /// <summary>
        /// Same as <see cref="Information"/>.
        /// </summary>
        information = Information,
        /// <summary>
        /// Alert message.
        /// </summary>
        Alert = 6,
        /// <summary>
        /// Attention message.
        /// </summary>
        Attention = 7,
        /// <summary>
        /// Confirmation message.
        /// </summary>
        Confirm = 8,
        /// <summary>
        /// Critical error message.
        /// </summary>
        Critical = 9,
        /// <summary>
        /// Information message.
        /// </summary>
        Info = 10,
        /// <summary>
        /// Message acknowledged with OK.
        /// </summary>
        OK = 11,
        /// <summary>
        /// Yes or no question.
        /// </summary>
        YESNO = 12,
        /// <summary>
        /// Wait message.
        /// </summary>
        Wait = 13,
        /// <summary>
        /// Validation message.
        /// </summary>
        Validation = 14,
        /// <summary>
        /// Success message.
        /// </summary>
        Success = 15,
        /// <summary>
        /// Unknown message type.
        /// </summary>
        Unknown = 16,
    }
}
