/*
 * Keyboard keys for input. D0 to D9 followed by A to Z, and NumPad0 to NumPad9, are unbroken
 * runs, because KeyboardInput tests them as ranges.
 */
namespace ObvaVex.Components.Input
{
    /// <summary>
    /// Represents a keyboard key.
    /// </summary>
    public enum InputKey
    {
        /// <summary>
        /// No key.
        /// </summary>
        None,
        /// <summary>
        /// Cancel key.
        /// </summary>
        Cancel,
        /// <summary>
        /// Backspace key.
        /// </summary>
        Back,
        /// <summary>
        /// Enter key.
        /// </summary>
        Enter,
        /// <summary>
        /// Space bar.
        /// </summary>
        Space,
        /// <summary>
        /// Delete key.
        /// </summary>
        Delete,
        /// <summary>
        /// Digit keys 0 to 9.
        /// </summary>
        D0, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        /// <summary>
        /// Letter keys A to Z.
        /// </summary>
        A, B, C, D, E, F, G, H, I, J, K, L, M,
        N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        /// <summary>
        /// Numeric keypad keys 0 to 9.
        /// </summary>
        NumPad0, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9,
        /// <summary>
        /// Minus key.
        /// </summary>
        OemMinus,
    }
}
