using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_SupFileItemT
    {

        private object[] itemsField;

        private string varIdField;

        private IsaiBoolT isCloneableField;

        private bool isCloneableFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute("cw", typeof(ISAI_SupPermissionItemCWebT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("pr", typeof(ISAI_SupProfileItemT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("t", typeof(ISAI_SupPermissionItemTeraT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("w", typeof(ISAI_SupPermissionItemWebT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public object[] Items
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
        public string varId
        {
            get
            {
                return this.varIdField;
            }
            set
            {
                this.varIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public IsaiBoolT isCloneable
        {
            get
            {
                return this.isCloneableField;
            }
            set
            {
                this.isCloneableField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isCloneableSpecified
        {
            get
            {
                return this.isCloneableFieldSpecified;
            }
            set
            {
                this.isCloneableFieldSpecified = value;
            }
        }
    }
}
