using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_ModbusSlaveLineFileItemT : ISAI_AddressedSlaveLineFileItemT
    {

        private ISAI_ModbusSlavePointT[] pField;

        private ISAI_PointEndiannessT endField;

        [System.Xml.Serialization.XmlElementAttribute("p", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_ModbusSlavePointT[] p
        {
            get
            {
                return this.pField;
            }
            set
            {
                this.pField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ISAI_PointEndiannessT end
        {
            get
            {
                return this.endField;
            }
            set
            {
                this.endField = value;
            }
        }
    }
}
