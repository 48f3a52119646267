using System.Collections.Generic;

namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents a generic interface to manage key-pair value settings in an application.
    /// </summary>
    public interface IRegistryService
    {
        /// <summary>
        /// Stops all changes to be saved in the source of the settings, and let all the changes to be saved only in memory.
        /// </summary>
        void BeginEdit();
        /// <summary>
        /// Ends the edition and saves all changes to the backend source.
        /// </summary>
        void EndEdit();

        /// <summary>
        /// Gets all keys from the registry.
        /// </summary>
        IEnumerable<string> GetKeys();
        /// <summary>
        /// Removes a specified key from the registry.
        /// </summary>
        bool Remove(string key);
        /// <summary>
        /// Removes multiple keys from the registry.
        /// </summary>
        /// <param name="keys">Keys to be removed.</param>
        /// <returns>The total number of removed keys.</returns>
        int RemoveMultiple(IEnumerable<string> keys);

        /// <summary>
        /// Try to retrieve a value from the registry store.
        /// </summary>
        /// <typeparam name="T">Type of the retrieved value.</typeparam>
        /// <param name="key">Key to be retrieved.</param>
        /// <param name="value">Retrieved value.</param>
        /// <param name="defaultValue">Default value if key was not found.</param>
        bool TryGetValue<T>(string key, out T value, T defaultValue = default);
        /// <summary>
        /// Try to set or update a value in the registry key.
        /// </summary>
        /// <typeparam name="T">Type of the value to be set or updated.</typeparam>
        bool TrySetValue<T>(string key, T value);
    }
}
