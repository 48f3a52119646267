using ObvaVex.Targeting;
using ObvaVex.Utils;
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Stores the texts of the parameters in several languages (.sti18n)</summary>
    [XmlRoot("Internationalization")] public class InternationalizationData
    {
        /// <summary>Languages</summary>
        [XmlElement("Language")] public LanguageData[] Languages = new LanguageData[0];

        /// <summary>Loads the languages from a file</summary>
        /// <param name="filePath">File path.</param>
        public static InternationalizationData Load(string filePath)
        {
            return XmlUtils.FromXml<InternationalizationData>(filePath);
        }

        /// <summary>Saves the languages to a file</summary>
        /// <param name="filePath">File path.</param>
        public void Save(string filePath)
        {
            XmlUtils.ToXml(this, filePath);
        }
    }
}
