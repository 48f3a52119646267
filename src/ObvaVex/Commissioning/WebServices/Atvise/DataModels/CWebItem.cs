/*
 * Abstract base for the XML item elements, holding only the name attribute that each derived
 * element type inherits.
 */
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels
{
    [XmlType(AnonymousType = true, TypeName = "item")]
    public abstract class CWebItem
    {
        private string nameField;

        [XmlAttribute("name")]
        public string Name
        {
            get => nameField;
            set => nameField = value;
        }
    }
}
