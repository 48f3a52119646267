namespace ObvaVex.Components.Contracts
{
    /// <summary>
    /// Representes hierarchy element.
    /// </summary>
    public interface IHierarchyElement
    {
        /// <summary>
        /// Gets the element unique key.
        /// </summary>
        string Key { get; }
        /// <summary>
        /// Gets the parento to the element. If the element is root, shall return null.
        /// </summary>
        IHierarchyElement ParentElement { get; }
    }
}
