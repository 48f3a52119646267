namespace ObvaVex.Components.Descriptors.Properties
{
    /// <summary>
    /// Generic interface to represent properties data.
    /// </summary>
    public interface IProperties
    {
        /// <summary>
        /// Gets the type of the property (will be used for appearance).
        /// </summary>
        string PropertyType { get; }
        /// <summary>
        /// Gets the title of this property.
        /// </summary>
        string PropertyTitle { get; }
    }
}
