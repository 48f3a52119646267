namespace ObvaVex.Components.Input
{
    /// <summary>
    /// Represents a class that can handle keyboard input.
    /// </summary>
    public interface IKeyboardInputHandler
    {
        /// <summary>
        /// Handle the keyboard input.
        /// </summary>
        /// <param name="inputInfo">The keyboard input information.</param>
        /// <returns>It shall return true if the keyboard input was handled, or false otherwise.</returns>
        bool OnKeyboardInput(KeyboardInputInfo inputInfo);
    }
}
