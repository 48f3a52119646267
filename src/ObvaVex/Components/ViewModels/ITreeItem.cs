using ObvaVex.Components.Contracts;
using System.Collections;

namespace ObvaVex.Components.ViewModels
{
    /// <summary>
    /// Represents a generic tree item.
    /// </summary>
    public interface ITreeItem : IHierarchyElement
    {
        /// <summary>
        /// Gets the children of this item.
        /// </summary>
        IEnumerable Children { get; }
        /// <summary>
        /// Gets a value true if this node is checkable, otherwise false.
        /// </summary>
        bool IsCheckable { get; }
        /// <summary>
        /// Gets or sets if this item is marked as checked.
        /// </summary>
        bool IsChecked { get; set; }
        /// <summary>
        /// Gets or sets if this node is expanded.
        /// </summary>
        bool IsExpanded { get; set; }
        /// <summary>
        /// Gets or sets the name of this item.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Gets if is possible to select this item.
        /// </summary>
        bool Selectable { get; }
    }
}
