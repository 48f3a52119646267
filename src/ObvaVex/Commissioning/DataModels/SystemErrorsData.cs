using ObvaVex.Utils;
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Stores the system errors read from a device</summary>
    [XmlRoot("SystemErrors")] public class SystemErrorsData
    {
        /// <summary>Application running on the device</summary>
        [XmlElement] public SystemErrorsProjectData ProjectInfo;
        /// <summary>Bootloader version</summary>
        [XmlAttribute] public string BootVersion;
        /// <summary>Firmware version</summary>
        [XmlAttribute] public string FirmwareVersion;
        /// <summary>Device unique identifier</summary>
        [XmlAttribute] public string UID;
        /// <summary>Time the errors were read</summary>
        [XmlAttribute] public string LogTimeStamp;
        /// <summary>Errors logged by the device</summary>
        [XmlArray][XmlArrayItem("Error")] public SystemErrorData[] History = new SystemErrorData[0];
        /// <summary>Error that holds the device, if any</summary>
        [XmlElement] public LastSystemErrorData LastError;

        /// <summary>Saves the system errors to a XML file</summary>
        /// <param name="filePath">File path.</param>
        /// <param name="indent">Indents the elements.</param>
        /// <param name="newLineOnAttributes">Writes each attribute on a new line.</param>
        /// <param name="omitXmlDeclaration">Leaves out the XML declaration.</param>
        public void ToXml(string filePath, bool indent = true, bool newLineOnAttributes = false, bool omitXmlDeclaration = false)
        {
            XmlUtils.ToXml(this, filePath, indent, newLineOnAttributes, omitXmlDeclaration);
        }
    }
}
