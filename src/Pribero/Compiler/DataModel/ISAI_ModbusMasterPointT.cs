using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_ModbusMasterPointT
    {

        private string varIdField;

        private ISAI_PointModbusTypeT typeField;

        private string addrField;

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
        public ISAI_PointModbusTypeT type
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
        public string addr
        {
            get
            {
                return this.addrField;
            }
            set
            {
                this.addrField = value;
            }
        }
    }
}
