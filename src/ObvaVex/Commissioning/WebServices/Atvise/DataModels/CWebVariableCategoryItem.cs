/*
 * A named category that groups variable items, sitting between a type definition and its
 * variables.
 */
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels
{
    public class CWebVariableCategoryItem : CWebItem
    {
        private CWebVarItem[] itemField;

        [XmlElement("item")]
        public CWebVarItem[] item
        {
            get => itemField;
            set => itemField = value;
        }
    }
}
