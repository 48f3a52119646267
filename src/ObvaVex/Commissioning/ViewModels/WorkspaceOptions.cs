using System.IO;
using System.Xml.Linq;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.ViewModels
{
    /// <summary>
    /// Preferences of the user (language, theme and conversion zone), kept in the options file of the application.
    /// A new instance holds what the options file holds.
    /// </summary>
    public class WorkspaceOptions
    {
        #region Constants

        private const string ROOT_ELEMENT = "Options";

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the language of the user interface (a key of the available languages).
        /// </summary>
        public string SelectedLanguage { get; set; }

        /// <summary>
        /// Gets or sets the theme of the user interface.
        /// </summary>
        public string ThemeCurrent { get; set; }

        /// <summary>
        /// Gets or sets the id of the conversion zone of the units of measure.
        /// </summary>
        public string ConversionZone { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceOptions"/> class from the options file.
        /// </summary>
        public WorkspaceOptions()
        {
            if (!File.Exists(CommissioningConstants.OptionsFilePath))
            {
                return;
            }

            var root = XElement.Load(CommissioningConstants.OptionsFilePath);
            SelectedLanguage = root.ElementValue<string>(nameof(SelectedLanguage), null);
            ThemeCurrent = root.ElementValue<string>(nameof(ThemeCurrent), null);
            ConversionZone = root.ElementValue<string>(nameof(ConversionZone), null);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Saves the options to a file.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        public void Save(string filePath)
        {
            DirectoryUtils.CreateDirIfNeeded(Path.GetDirectoryName(filePath));

            new XElement(ROOT_ELEMENT,
                ToElement(nameof(SelectedLanguage), SelectedLanguage),
                ToElement(nameof(ThemeCurrent), ThemeCurrent),
                ToElement(nameof(ConversionZone), ConversionZone)).Save(filePath);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Gets the element of an option; null (no element) when the option is not set.
        /// </summary>
        private static XElement ToElement(string name, string value)
        {
            return value == null ? null : new XElement(name, value);
        }

        #endregion
    }
}
