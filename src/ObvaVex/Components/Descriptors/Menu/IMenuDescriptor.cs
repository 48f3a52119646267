using ObvaVex.Components.DataModels;

namespace ObvaVex.Components.Descriptors.Menu
{
    /// <summary>
    /// Represents a descriptor with contextual menu support.
    /// </summary>
    public interface IMenuDescriptor : IDescriptor
    {
        /// <summary>
        /// Populates a context menu with entries related to the specified component.
        /// </summary>
        /// <param name="menu">The menu to populate.</param>
        /// <param name="component">The current menu component.</param>
        /// <param name="context">The current menu context.</param>
        void PopulateMenu(ContextualMenu menu, object component, string context = "");

        /// <summary>
        /// Gets the current descriptor's contextual menu using the specified component.
        /// </summary>
        /// <param name="component">Component in which the menu will be built.</param>
        /// <param name="context">The current menu context.</param>
        ContextualMenu GetContextualMenu(object component, string context = "");
    }
}
