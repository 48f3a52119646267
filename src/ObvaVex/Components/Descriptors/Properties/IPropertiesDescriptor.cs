namespace ObvaVex.Components.Descriptors.Properties
{
    /// <summary>
    /// Represents a descriptor with Properties support.
    /// </summary>
    public interface IPropertiesDescriptor : IProperties, IDescriptor
    {
        /// <summary>
        /// Gets the current component for descriptor.
        /// </summary>
        object Component { get; }
        /// <summary>
        /// Gets the current value for this property.
        /// </summary>
        object Value { get; }

        /// <summary>
        /// Initializes the specified component and value in this descriptor.
        /// </summary>
        /// <param name="component">The component behind this descriptor.</param>
        /// <param name="value">The value to be used for this descritor (will be the component value by default, but can be changed for sub-properties).</param>
        void Initialize(object component, object value);

        /// <summary>
        /// Deinitializes the current component from this descriptor.
        /// </summary>
        void Deinitialize();
    }
}
