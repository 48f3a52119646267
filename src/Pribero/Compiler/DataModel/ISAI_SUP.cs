using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_SUP
    {

        private ISAI_SupFileGenCfgT cfgField;

        private ISAI_SupFileItemT_list supField;

        private string supNrField;

        private string cfgZoneIdNrField;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_SupFileGenCfgT cfg
        {
            get
            {
                return this.cfgField;
            }
            set
            {
                this.cfgField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_SupFileItemT_list sup
        {
            get
            {
                return this.supField;
            }
            set
            {
                this.supField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string supNr
        {
            get
            {
                return this.supNrField;
            }
            set
            {
                this.supNrField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string cfgZoneIdNr
        {
            get
            {
                return this.cfgZoneIdNrField;
            }
            set
            {
                this.cfgZoneIdNrField = value;
            }
        }
    }
}
