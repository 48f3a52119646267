namespace ObvaVex.Components.Contracts
{
    /// <summary>
    /// Representes a class that can be reset.
    /// </summary>
    public interface IResettable
    {
        /// <summary>
        /// Gets if the object can be reset.
        /// </summary>
        bool CanReset { get; }
        /// <summary>
        /// Reset the object.
        /// </summary>
        void Reset();
    }
}
