using System.Collections.Generic;
using System.Xml.Linq;

namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Representes a storage service for settings.
    /// </summary>
    public interface ISettingsService
    {
        /// <summary>
        /// Loads the settings from the specified file path (if it exists).
        /// </summary>
        /// <param name="filePath">File path to the settings file. If the end of the file doesn't contains an extension, the method shall guess the file extension. If empty, will use the default application settings file name.</param>
        void Load(string filePath = null);
        /// <summary>
        /// Save the settings to the specified file path.
        /// </summary>
        /// <param name="filePath">File path to the setting file. If the end of the file doesn't contains an extension, the method shall automatically use the default one. If empty, will use the default application settings file and name.</param>
        void Save(string filePath);
        /// <summary>
        /// Unloads the settings from the memory.
        /// </summary>
        void Unload();

        /// <summary>
        /// Gets the settings from the service.
        /// </summary>
        /// <param name="section">Section to retrieve.</param>
        /// <param name="name">Element with the given key in the section.</param>
        XElement LoadSettings(string section, string name);
        /// <summary>
        /// Gets the settings from the service.
        /// </summary>
        /// <param name="section">Section to search for entries.</param>
        /// <returns>An enumerator of <see cref="XElement"/> that contains all elements in the given section.</returns>
        IEnumerable<XElement> LoadSettings(string section);

        /// <summary>
        /// Saves the specified element representation of a settings in a given section using it as key.
        /// </summary>
        /// <param name="section">Section to save.</param>
        /// <param name="name">Element key to which element should be bounded.</param>
        /// <param name="element">Element to save.</param>
        void SaveSettings(string section, string name, XElement element);
        /// <summary>
        /// Saves the specified element representation of a settings in a given section using it as key.
        /// </summary>
        /// <param name="section">Section to save.</param>
        /// <param name="elements">Elements to save.</param>
        void SaveSettings(string section, IEnumerable<XElement> elements);
    }
}
