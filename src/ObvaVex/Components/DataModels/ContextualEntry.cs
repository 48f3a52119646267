/*
 * Describes one context-menu item: header text, an image, an Action to run, and the checked,
 * enabled, visible and shortcut state that views read. Header and the state flags can change after
 * construction, while Action and Image are set only through the constructor. Separator is one
 * shared instance with no header or action, so changing its settable properties changes it in
 * every menu that uses it. Disposing an entry drops its Action before the base disposal runs.
 */
using System;

namespace ObvaVex.Components.DataModels
{
    /// <summary>
    /// Provides a contextual menu entry definition.
    /// </summary>
    public class ContextualEntry : DisposableEntity
    {
        /// <summary>
        /// Gets the <see cref="Separator" /> instance.
        /// </summary>
        /// <value><see cref="Separator" /> instance.</value>
        public static readonly ContextualEntry Separator = new ContextualEntry(null, null);

        /// <summary>
        /// Gets the effective action to perform when selected.
        /// </summary>
        /// <value>Effective action.</value>
        public Action Action { get; private set; }

        /// <summary>
        /// Gets or sets the action header in plain text.
        /// </summary>
        /// <value>Action description in plain text.</value>
        public string Header { get; set; }

        /// <summary>
        /// Gets the action icon.
        /// </summary>
        /// <value>Action icon instance.</value>
        public string Image { get; private set; }

        /// <summary>
        /// Gets or sets when the <see cref="ContextualEntry"/> is checked.
        /// </summary>
        /// <value><c>true</c> if checked; otherwise, <c>false</c>.</value>
        public bool IsChecked { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contextual entry is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether the contextual entry is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Gets or sets the shortcut's string representation.
        /// </summary>
        /// <value>Shortcut key representation.</value>
        public string ShortCut { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextualEntry" /> class.
        /// </summary>
        /// <param name="header">Entry header.</param>
        /// <param name="action">Effective action.</param>
        public ContextualEntry(string header, Action action)
            : this(header, null, action)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextualEntry" /> class.
        /// </summary>
        /// <param name="header">Entry header.</param>
        /// <param name="image">Entry icon.</param>
        /// <param name="action">Effective action.</param>
        public ContextualEntry(string header, string image, Action action)
        {
            Header = header;
            Image = image;
            // A null action is accepted; both Separator and ContextualMenu use one.
            Action = action;
        }

        /// <summary>
        /// Disposes the underlying <see cref="Action" />
        /// along with the current <see cref="DisposableEntity"/>.
        /// </summary>
        protected override void OnDispose()
        {
            // Releasing the delegate also releases whatever the action captured, even while the
            // entry itself stays referenced; a disposed entry reports a null Action.
            Action = null;

            base.OnDispose();
        }
    }
}
