/*
 * Root element of the XML item tree. It adds a separator attribute, repeated type definitions and
 * the top-level variable items to the inherited name.
 */
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels
{
    [XmlType(AnonymousType = true, TypeName = "item")]
    [XmlRoot(Namespace = "", IsNullable = false, ElementName = "item")]
    public class CWebRootItem : CWebItem
    {
        private CWebType[] typesField;

        private string separatorField;

        private CWebVarItem[] itemsField;

        [XmlElement("type", IsNullable = true)]
        public CWebType[] Types
        {
            get => typesField;
            set => typesField = value;
        }

        [XmlAttribute("separator")]
        public string Separator
        {
            get => separatorField;
            set => separatorField = value;
        }

        /// <summary>
        /// Nested item elements under the root map to variable items, while the root element itself
        /// is also named item.
        /// </summary>
        [XmlElement("item")]
        public CWebVarItem[] Items
        {
            get => itemsField;
            set => itemsField = value;
        }
    }
}
