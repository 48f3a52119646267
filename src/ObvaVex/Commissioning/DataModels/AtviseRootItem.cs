using ObvaVex.Utils;
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Provides an abstraction of a named Atvise object</summary>
    [XmlRoot("item")] public sealed class AtviseRootItem : AtviseNamedItem
    {
        /// <summary>List of custom Atvise data types</summary>
        [XmlElement("type")] public AtviseType[] Types;
        /// <summary>List of child items in the tree structure</summary>
        [XmlElement("item")] public AtviseItem[] Items;

        /// <summary>Hierarchical separator</summary>
        [XmlAttribute("separator")] public string Separator = ".";

        /// <summary>Creates an Atvise root item</summary>
        public AtviseRootItem()
        {
            Name = "Root";
        }

        /// <summary>Saves the current tree information into an XML file.</summary>
        /// <param name="fileName">File path.</param>
        public void Save(string fileName)
        {
            //Save path
            XmlUtils.ToXml(this, fileName, true, false, false);
        }
    }

    /// <summary>Provides an abstraction of a named Atvise object</summary>
    public abstract class AtviseNamedItem
    {
        /// <summary>Tree identifier</summary>
        [XmlAttribute("name")] public string Name;
    }

    /// <summary>Provides an abstraction of a Atvise tree item</summary>
    public sealed class AtviseItem : AtviseNamedItem
    {
        /// <summary>List of child items in the tree structure</summary>
        [XmlElement("item")] public AtviseItem[] Items;

        /// <summary>Gets the current node custom type</summary>
        [XmlAttribute("type")] public string Type;

        /// <summary>Constructor for XML serialization/deserialization.</summary>
        public AtviseItem(){ }
        /// <summary>Creates a new AtviseItem node and optionally gives a name to it.</summary>
        /// <param name="name">Name of the item.</param>
        /// <param name="type">Custom Type for the item (xsd:stucture).</param>
        public AtviseItem(string name, string type)
        {
            Name = name;
            Type = type;
        }
    }

    /// <summary>Provides an abstraction of a Atvise tree item</summary>
    public sealed class AtviseType : AtviseNamedItem
    {
        /// <summary>List of child items in the tree structure</summary>
        [XmlElement("item")] public AtviseItem[] Items;

        /// <summary>Constructor for XML serialization/deserialization.</summary>
        public AtviseType() { }
    }
}
