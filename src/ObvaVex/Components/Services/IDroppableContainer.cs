namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents a class that can handle dropped elements according to its child container.
    /// </summary>
    public interface IDroppableContainer
    {
        /// <summary>
        /// Called by the UI if this element is validating if the element is acceptable in the current container.
        /// </summary>
        /// <param name="element">Element to be validated.</param>
        /// <returns>It shall return null if the object can be dropped. Otherwise, it shall return a string with the reason of invalidation.</returns>
        string CanDrop(object element);

        /// <summary>
        /// Called by the UI if this element is dropped on an element.
        /// </summary>
        /// <param name="data">Object to be dropped.</param>
        /// <param name="buttonState">Mouse button state that dropped the data.</param>
        /// <returns>It shall return true if the object was dropped with success, or false otherwise.</returns>
        bool DoDrop(object data, MouseButtonPressed buttonState);
    }
}
