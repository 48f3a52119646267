/*
 * Mouse buttons for input; None, value zero, means no button.
 */
namespace ObvaVex.Components.Input
{
    public enum MouseKey
    {
        /// <summary>
        /// None key.
        /// </summary>
        None,
        Left,
        Middle,
        Right,
    }
}
