/*
 * Acts as a context menu that is itself a ContextualEntry with no action and holds an ordered list
 * of child entries. Because a ContextualMenu is also an entry, one menu can be added to another as
 * a submenu.
 */
using System.Collections.Generic;

namespace ObvaVex.Components.DataModels
{
    /// <summary>
    /// Provides a contextual menu definition.
    /// </summary>
    public class ContextualMenu : ContextualEntry
    {

        /// <summary>
        /// Gets the <see cref="ContextualEntry"/>
        /// that are part of the current contextual menu.
        /// </summary>
        /// <value>Contextual entries.</value>
        public IEnumerable<ContextualEntry> Entries
        {
            // Returns the live list typed as IEnumerable, so entries added later are seen by
            // anyone still holding the sequence.
            get { return entries; }
        }

        /// <summary>
        /// Gets when the <see cref="ContextualMenu"/> has no entries.
        /// </summary>
        /// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
        public bool IsEmpty => (entries.Count == 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextualMenu" /> class.
        /// </summary>
        /// <param name="header">Header.</param>
        /// <param name="iconUrl">Icon URL.</param>
        public ContextualMenu(string header = null, string iconUrl = null)
            : base(header, iconUrl, null)
        {
        }

        /// <summary>
        /// Appends the given <see cref="ContextualEntry" />
        /// to the current <see cref="ContextualMenu" />.
        /// </summary>
        /// <param name="entry">Entry to insert.</param>
        public void Add(ContextualEntry entry)
        {
            // Entries keep insertion order and are not checked for null or duplicates, so the
            // shared Separator can appear many times, and a menu holding only separators is not
            // empty.
            entries.Add(entry);
        }

        /// <summary>
        /// <see cref="readonly"/> entries collection.
        /// </summary>
        private readonly List<ContextualEntry> entries = new List<ContextualEntry>();
    }
}
