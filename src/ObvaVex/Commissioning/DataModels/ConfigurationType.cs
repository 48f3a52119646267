namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Kinds of configuration</summary>
    public enum ConfigurationType
    {
        /// <summary>Configuration given by the manufacturer with the workspace</summary>
        Factory,
        /// <summary>Configuration made by the user</summary>
        Personal,
        /// <summary>Configuration read from a device, with the application, firmware and bootloader it needs</summary>
        Cloned,
        /// <summary>Configuration of the cloneable parameters read from a device</summary>
        Clone,
        /// <summary>Configuration that comes with the package and cannot be changed</summary>
        Predefined,
        /// <summary>Configuration not bound to an application</summary>
        Abstract,
        /// <summary>Configuration shared through the cloud</summary>
        Cloud,
        /// <summary>Configuration of all the parameters of an application, to be applied only to a device running it</summary>
        Full
    }
}
