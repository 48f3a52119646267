using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_MAIN
    {

        private ISAI_MainFileItemT[] itemsField;

        private string varNrField;

        private string strNrField;

        private string allStrLenField;

        [System.Xml.Serialization.XmlElementAttribute("cst", typeof(ISAI_MainFileItemT_Mirror), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("ui", typeof(ISAI_MainFileItemT_UI), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("var", typeof(ISAI_MainFileItemT_Exposed), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_MainFileItemT[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string varNr
        {
            get
            {
                return this.varNrField;
            }
            set
            {
                this.varNrField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string strNr
        {
            get
            {
                return this.strNrField;
            }
            set
            {
                this.strNrField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string allStrLen
        {
            get
            {
                return this.allStrLenField;
            }
            set
            {
                this.allStrLenField = value;
            }
        }
    }
}
