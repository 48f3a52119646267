using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_SupFileGenCfgT
    {

        private ISAI_SupFileGenCfgUomZoneT[] uomZoneField;

        private string zoneIdNrField;

        [System.Xml.Serialization.XmlElementAttribute("uomZone", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_SupFileGenCfgUomZoneT[] uomZone
        {
            get
            {
                return this.uomZoneField;
            }
            set
            {
                this.uomZoneField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string zoneIdNr
        {
            get
            {
                return this.zoneIdNrField;
            }
            set
            {
                this.zoneIdNrField = value;
            }
        }
    }
}
