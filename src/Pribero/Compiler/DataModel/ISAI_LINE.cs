using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_LINE
    {

        private ISAI_LineFileItemT[] itemsField;

        [System.Xml.Serialization.XmlElementAttribute("bacnet", typeof(ISAI_BacnetLineFileItemT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("dynMbMaster", typeof(ISAI_DynamicModbusMasterLineFileItemT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("dynMbSlave", typeof(ISAI_DynamicModbusSlaveLineFileItemT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("mbMaster", typeof(ISAI_ModbusMasterLineFileItemT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("mbSlave", typeof(ISAI_ModbusSlaveLineFileItemT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("moplSlave", typeof(ISAI_MoplSlaveLineFileItemT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("opcuaSlave", typeof(ISAI_OpcuaSlaveLineFileItemT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("prMaster", typeof(ISAI_PriberoMasterLineFileItemT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("prSlave", typeof(ISAI_PriberoSlaveLineFileItemT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("snmp", typeof(ISAI_SnmpLineFileItemT), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_LineFileItemT[] Items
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
