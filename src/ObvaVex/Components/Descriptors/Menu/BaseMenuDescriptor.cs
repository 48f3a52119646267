/*
 * Builds context menus on demand. GetContextualMenu creates a new ContextualMenu with no header,
 * icon or action on every call and hands it to the derived class's PopulateMenu, passing the
 * component and context through unchanged. Callers therefore get a separate menu each time, and
 * derived classes only add entries to the menu they are given.
 */
using ObvaVex.Components.DataModels;

namespace ObvaVex.Components.Descriptors.Menu
{
    /// <summary>
    /// Provides a <see cref="IMenuDescriptor"/> aware
    /// base class to derive from.
    /// </summary>
    public abstract class BaseMenuDescriptor : IMenuDescriptor
    {
        /// <summary>
        /// Gets the contextual <see cref="ContextualMenu"/> for a given component.
        /// </summary>
        /// <param name="component">Menu component owner.</param>
        /// <param name="context">Optional context definition.</param>
        /// <returns>The contextual menu.</returns>
        public ContextualMenu GetContextualMenu(object component, string context = "")
        {
            var contextualMenu = new ContextualMenu();

            PopulateMenu(contextualMenu, component, context);

            return contextualMenu;
        }

        /// <summary>
        /// Populates the given <paramref name="menu"/>
        /// given the target <paramref name="component"/>
        /// and optional <paramref name="context"/>.
        /// </summary>
        /// <param name="menu">Target menu.</param>
        /// <param name="component">Target menu owner instance.</param>
        /// <param name="context">Optional descriptor context.</param>
        public abstract void PopulateMenu(ContextualMenu menu, object component, string context = "");
    }
}
