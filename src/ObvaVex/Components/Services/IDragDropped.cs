namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents a class that can handle drag and dragged effects.
    /// </summary>
    public interface IDragDropped
    {
        /// <summary>
        /// Called by the UI when the element is dropped.
        /// </summary>
        /// <param name="data">Object dragged and dropped.</param>
        /// <param name="buttonState">Mouse button state while dragging and dropping.</param>
        void OnDropped(object data, MouseButtonPressed buttonState);
    }
}
