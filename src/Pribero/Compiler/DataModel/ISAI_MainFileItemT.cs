using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_MainFileItemT_Exposed))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_MainFileItemT_UI))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_MainFileItemT_Mirror))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public abstract class ISAI_MainFileItemT
    {

        private string idField;

        private ISAI_VarUoMT uomField;

        private string valField;

        private string sValField;

        private IsaiBoolT wField;

        private ISAI_VarSyncVM vmField;

        private ISAI_VarTypeT typeField;

        private string sLenField;

        private string ieeeField;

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
        public ISAI_VarUoMT uom
        {
            get
            {
                return this.uomField;
            }
            set
            {
                this.uomField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val
        {
            get
            {
                return this.valField;
            }
            set
            {
                this.valField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sVal
        {
            get
            {
                return this.sValField;
            }
            set
            {
                this.sValField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public IsaiBoolT w
        {
            get
            {
                return this.wField;
            }
            set
            {
                this.wField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ISAI_VarSyncVM vm
        {
            get
            {
                return this.vmField;
            }
            set
            {
                this.vmField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ISAI_VarTypeT type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string sLen
        {
            get
            {
                return this.sLenField;
            }
            set
            {
                this.sLenField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ieee
        {
            get
            {
                return this.ieeeField;
            }
            set
            {
                this.ieeeField = value;
            }
        }
    }
}
