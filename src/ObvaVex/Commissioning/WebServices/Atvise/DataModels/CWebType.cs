/*
 * A named type definition in the XML tree whose nested item elements are variable categories, each
 * holding its own variables.
 */
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels
{
    [XmlType(AnonymousType = true)]
    public class CWebType : CWebItem
    {
        private CWebVariableCategoryItem[] itemField;

        [XmlElement("item")]
        public CWebVariableCategoryItem[] item
        {
            get => itemField;
            set => itemField = value;
        }
    }
}
