namespace ObvaVex.Commissioning.ViewModels
{
    /// <summary>
    /// Event arguments that carry a value.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public class EventArgs<T> : System.EventArgs
    {
        /// <summary>
        /// Gets the value carried by the event.
        /// </summary>
        public T Value { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventArgs{T}"/> class.
        /// </summary>
        /// <param name="value">The value carried by the event.</param>
        public EventArgs(T value)
        {
            Value = value;
        }
    }
}
