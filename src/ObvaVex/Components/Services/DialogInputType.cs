namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents all possible input types for a multiline textbox.
    /// </summary>
    public enum DialogInputType
    {
        /// <summary>
        /// Default input.
        /// </summary>
        Default,
        /// <summary>
        /// Email input.
        /// </summary>
        Email,
        /// <summary>
        /// Number input.
        /// </summary>
        Number,
        /// <summary>
        /// Decimal number input.
        /// </summary>
        DecimalNumber,
        /// <summary>
        /// Password input with free chars.
        /// </summary>
        Password,
        /// <summary>
        /// Password input only with numbers.
        /// </summary>
        NumericPassword,
        /// <summary>
        /// Text input, not hidden.
        /// </summary>
        NoPasswordHidden,
        /// <summary>
        /// Password input only with numbers.
        /// </summary>
        PasswordNumeric,
        /// <summary>
        /// Text input.
        /// </summary>
        Text,
        /// <summary>
        /// Hidden input.
        /// </summary>
        hidden,
    }
}
