namespace ObvaVex.Components.Descriptors.Properties
{
    /// <summary>
    /// Representes a class that can refresh its value from a target component.
    /// </summary>
    public interface IRefreshPropertyDescriptor
    {
        /// <summary>
        /// Refreches this property using the specified parent target component.
        /// </summary>
        /// <param name="component">The component to be used to refresh this property.</param>
        void RefreshValue(object component);
    }
}
