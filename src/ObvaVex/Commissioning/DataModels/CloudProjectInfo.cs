using ObvaVex.Utils;
using System;
using System.Xml.Serialization;

namespace ObvaVex.Data.DataModels
{
    /// <summary>Identifies the project of a package exported for the content manager (project-info.xml)</summary>
    [XmlRoot("ProjectInfo")] public class CloudProjectInfo
    {
        /// <summary>Project identifier</summary>
        [XmlAttribute] public Guid Guid;
        /// <summary>Project name</summary>
        [XmlAttribute] public string Name;
        /// <summary>Project version</summary>
        [XmlAttribute] public string Version;

        /// <summary>Saves the project information</summary>
        /// <param name="filePath">File path.</param>
        public void Save(string filePath)
        {
            XmlUtils.ToXml(this, filePath);
        }
    }
}
