using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class CFieldVariable
    {

        private CategoryVariable[] catField;

        private string idField;

        private string minVField;

        private string minVIEEEField;

        private string minIdField;

        private string maxVField;

        private string maxVIEEEField;

        private string maxIdField;

        private string ivField;

        private string ivieeeField;

        private string fField;

        [System.Xml.Serialization.XmlElementAttribute("cat", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CategoryVariable[] cat
        {
            get
            {
                return this.catField;
            }
            set
            {
                this.catField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string minV
        {
            get
            {
                return this.minVField;
            }
            set
            {
                this.minVField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string minVIEEE
        {
            get
            {
                return this.minVIEEEField;
            }
            set
            {
                this.minVIEEEField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string minId
        {
            get
            {
                return this.minIdField;
            }
            set
            {
                this.minIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string maxV
        {
            get
            {
                return this.maxVField;
            }
            set
            {
                this.maxVField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string maxVIEEE
        {
            get
            {
                return this.maxVIEEEField;
            }
            set
            {
                this.maxVIEEEField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string maxId
        {
            get
            {
                return this.maxIdField;
            }
            set
            {
                this.maxIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string iv
        {
            get
            {
                return this.ivField;
            }
            set
            {
                this.ivField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ivieee
        {
            get
            {
                return this.ivieeeField;
            }
            set
            {
                this.ivieeeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string f
        {
            get
            {
                return this.fField;
            }
            set
            {
                this.fField = value;
            }
        }
    }
}
