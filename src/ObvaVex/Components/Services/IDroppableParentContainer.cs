namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents a class that can handle dropped elements according to its parent container.
    /// </summary>
    public interface IDroppableParentContainer
    {
        /// <summary>
        /// Called by the UI to request this children element to handle a drag and drop operation.
        /// </summary>
        /// <param name="dataOrig">Original dragged element.</param>
        /// <param name="dataDestination">Destination dropped element.</param>
        /// <param name="buttonState">Mouse button state that dropped the data.</param>
        /// <returns>It shall return true if the object was dropped with success, or false otherwise.</returns>
        bool DoDrop(object dataOrig, object dataDestination, MouseButtonPressed buttonState);
    }
}
