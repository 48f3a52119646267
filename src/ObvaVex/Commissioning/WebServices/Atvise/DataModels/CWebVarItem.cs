/*
 * A named variable item with a type attribute, plus a check on how that type text starts.
 */
using System;
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels
{
    public class CWebVarItem : CWebItem
    {
        private string typeField;

        [XmlAttribute("type")]
        public string Type
        {
            get => typeField;
            set => typeField = value;
        }

        /// <summary>
        /// Returns true when the type text begins with a hash sign; an unset type throws.
        /// </summary>
        public bool HasComplexType()
        {
            return typeField.StartsWith("#");
        }
    }
}
