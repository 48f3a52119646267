namespace ObvaVex.Components.Descriptors.Properties
{
    /// <summary>
    /// Represents a provider of properties.
    /// </summary>
    public interface IPropertiesProvider
    {
        /// <summary>
        /// Gets the provided properties.
        /// </summary>
        /// <returns>Should return an array of <see cref="IProperties"/> to represent all provider properties.</returns>
        object GetProperties();
    }
}
