namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents a known state of the mouse when an element is dragged and dropped.
    /// </summary>
    public enum MouseButtonPressed
    {
        /// <summary>
        /// No mouse button state.
        /// </summary>
        None,
        /// <summary>
        /// Left mouse button.
        /// </summary>
        Left,
        /// <summary>
        /// Center mouse button.
        /// </summary>
        Center,
        /// <summary>
        /// Right mouse button.
        /// </summary>
        Right
    }
}
