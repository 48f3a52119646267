namespace ObvaVex
{
    /// <summary>
    /// What the user gave to log in to the devices: the reader passwords (<see cref="Target.UserLoginDocument"/>).
    /// </summary>
    public class UserLoginDocument
    {
        /// <summary>
        /// The reader passwords read from the user.
        /// </summary>
        public ReaderPasswords ReaderPasswordsRead { get; } = new ReaderPasswords();
    }

    /// <summary>
    /// The reader passwords of the user.
    /// </summary>
    public class ReaderPasswords
    {
        /// <summary>
        /// Whether the user set a reader password.
        /// </summary>
        public bool IsReaderPasswordSet { get; set; }
    }
}
