using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_ALM
    {

        private ISAI_AlarmFileItemT[] itemsField;

        [System.Xml.Serialization.XmlElementAttribute("autoReset", typeof(ISAI_AutoResetAlarmFileItemT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("disabled", typeof(ISAI_DisabledAlarmFileItemT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("manual", typeof(ISAI_ManualAlarmFileItemT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("semiAutoReset", typeof(ISAI_SemiAutoResetAlarmFileItemT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_AlarmFileItemT[] Items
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
    }
}
