using ObvaVex.Utils;
using System.IO;
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Describes the content-manager package of a product version (manifest.xml)</summary>
    [XmlRoot("Manifest")] public class ProductManifest
    {
        /// <summary>Manufacturer identifier</summary>
        [XmlElement] public string OemID;
        /// <summary>Project identifier</summary>
        [XmlElement] public string ProjectID;
        /// <summary>Project version</summary>
        [XmlElement] public string ProjectVersion;
        /// <summary>Machine code</summary>
        [XmlElement] public string MachineCode;
        /// <summary>Revision code of the package</summary>
        [XmlElement] public string PackageRevision;
        /// <summary>Description of the package shown to the user</summary>
        [XmlElement] public string PackageMeaningufulName;

        /// <summary>Constructor for serialization purposes only</summary>
        public ProductManifest() { }

        /// <summary>Creates an empty manifest</summary>
        public static ProductManifest Create()
        {
            return new ProductManifest();
        }

        /// <summary>Loads a manifest</summary>
        /// <param name="filePath">Manifest file path.</param>
        /// <returns>The manifest; null when the file does not exist.</returns>
        public static ProductManifest Load(string filePath)
        {
            if (!File.Exists(filePath))
                return null;
            return XmlUtils.FromXml<ProductManifest>(filePath);
        }

        /// <summary>Saves the manifest</summary>
        /// <param name="filePath">Manifest file path.</param>
        public void Save(string filePath)
        {
            XmlUtils.ToXml(this, filePath);
        }
    }
}
