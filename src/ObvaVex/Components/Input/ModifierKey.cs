using System;

namespace ObvaVex.Components.Input
{
    /// <summary>
    /// Represents a modifier key.
    /// </summary>
    [Flags]
    public enum ModifierKey
    {
        /// <summary>
        /// None modified key
        /// </summary>
        None = 0,
        /// <summary>
        /// Alt key.
        /// </summary>
        Alt = 1,
        /// <summary>
        /// Control Key.
        /// </summary>
        Control = 2,
        /// <summary>
        /// Shift key.
        /// </summary>
        Shift = 4,
        /// <summary>
        /// Windows key.
        /// </summary>
        Windows = 8
    }
}
