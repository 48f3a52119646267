using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_SupPermissionItemCWebT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_SupPermissionItemWebT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_SupPermissionItemTeraT))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_SupPermissionItemT
    {

        private IsaiBoolT rField;

        private IsaiBoolT wField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public IsaiBoolT r
        {
            get
            {
                return this.rField;
            }
            set
            {
                this.rField = value;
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
    }
}
