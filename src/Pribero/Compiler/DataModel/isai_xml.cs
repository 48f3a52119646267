#pragma warning disable 1591

namespace Pribero.Compiler.DataModel {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_SnmpRecipientDeviceFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_GenericSnmpRecipientDeviceFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_MasterDeviceFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_PriberoMasterDeviceFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_DynamicModbusMasterDeviceFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_ModbusMasterDeviceFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_BacnetClientDeviceFileItemT))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.pribero.com/pco_os/isai/ixml")]
    public abstract class ISAI_GenericMasterDeviceFileItemT : ISAI_DeviceFileItemT {
        
        private string rBoolsField;
        
        private string rIntsField;
        
        private string wBoolsField;
        
        private string wIntsField;
        
        private ISAI_DevicePriorityT priField;
        
        private bool priFieldSpecified;
        
        private string enabledIdField;
        
        private string delayMsIdField;
        
        private string cmdMsIdField;
        
        private string cmdMaxField;
        
        private string peekMsIdField;
        
        private string peekMaxField;
        
        private string errcodeIdField;
        
        private string pollsIdField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string rBools {
            get {
                return this.rBoolsField;
            }
            set {
                this.rBoolsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string rInts {
            get {
                return this.rIntsField;
            }
            set {
                this.rIntsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string wBools {
            get {
                return this.wBoolsField;
            }
            set {
                this.wBoolsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string wInts {
            get {
                return this.wIntsField;
            }
            set {
                this.wIntsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ISAI_DevicePriorityT pri {
            get {
                return this.priField;
            }
            set {
                this.priField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool priSpecified {
            get {
                return this.priFieldSpecified;
            }
            set {
                this.priFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string enabledId {
            get {
                return this.enabledIdField;
            }
            set {
                this.enabledIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string delayMsId {
            get {
                return this.delayMsIdField;
            }
            set {
                this.delayMsIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string cmdMsId {
            get {
                return this.cmdMsIdField;
            }
            set {
                this.cmdMsIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string cmdMax {
            get {
                return this.cmdMaxField;
            }
            set {
                this.cmdMaxField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string peekMsId {
            get {
                return this.peekMsIdField;
            }
            set {
                this.peekMsIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string peekMax {
            get {
                return this.peekMaxField;
            }
            set {
                this.peekMaxField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string errcodeId {
            get {
                return this.errcodeIdField;
            }
            set {
                this.errcodeIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string pollsId {
            get {
                return this.pollsIdField;
            }
            set {
                this.pollsIdField = value;
            }
        }
    }
}
#pragma warning restore 1591
namespace Pribero.Compiler.DataModel {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_DynamicModbusMasterDeviceFileItemT : ISAI_MasterDeviceFileItemT {
        
        private ISAI_ModbusMasterReportPointT[] rpField;
        
        private ISAI_DynamicModbusMasterPointT[] pField;
        
        private ISAI_PointEndiannessT endField;
        
        private string netIdField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("rp", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_ModbusMasterReportPointT[] rp {
            get {
                return this.rpField;
            }
            set {
                this.rpField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("p", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_DynamicModbusMasterPointT[] p {
            get {
                return this.pField;
            }
            set {
                this.pField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ISAI_PointEndiannessT end {
            get {
                return this.endField;
            }
            set {
                this.endField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string netId {
            get {
                return this.netIdField;
            }
            set {
                this.netIdField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_ModbusMasterDeviceFileItemT : ISAI_MasterDeviceFileItemT {
        
        private ISAI_ModbusMasterReportPointT[] rpField;
        
        private ISAI_ModbusMasterPointT[] pField;
        
        private ISAI_PointEndiannessT endField;
        
        private string netIdField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("rp", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_ModbusMasterReportPointT[] rp {
            get {
                return this.rpField;
            }
            set {
                this.rpField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("p", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_ModbusMasterPointT[] p {
            get {
                return this.pField;
            }
            set {
                this.pField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ISAI_PointEndiannessT end {
            get {
                return this.endField;
            }
            set {
                this.endField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string netId {
            get {
                return this.netIdField;
            }
            set {
                this.netIdField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_PriberoMasterDeviceFileItemT : ISAI_MasterDeviceFileItemT {
        
        private ISAI_PriberoMasterReportPointT[] rpField;
        
        private ISAI_PriberoMasterReportPointExtT[] rpeField;
        
        private ISAI_PriberoMasterPointT[] pField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("rp", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_PriberoMasterReportPointT[] rp {
            get {
                return this.rpField;
            }
            set {
                this.rpField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("rpe", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_PriberoMasterReportPointExtT[] rpe {
            get {
                return this.rpeField;
            }
            set {
                this.rpeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("p", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_PriberoMasterPointT[] p {
            get {
                return this.pField;
            }
            set {
                this.pField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_BacnetClientDeviceFileItemT : ISAI_MasterDeviceFileItemT {
        
        private ISAI_BacnetClientPointT[] pField;
        
        private string notifySField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("p", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_BacnetClientPointT[] p {
            get {
                return this.pField;
            }
            set {
                this.pField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string notifyS {
            get {
                return this.notifySField;
            }
            set {
                this.notifySField = value;
            }
        }
    }
}
#pragma warning restore 1591
namespace Pribero.Compiler.DataModel {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_SnmpLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_BacnetLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_SlaveLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_UnaddressedSlaveLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_OpcuaSlaveLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_MoplSlaveLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_AddressedSlaveLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_DynamicModbusSlaveLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_ModbusSlaveLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_PriberoSlaveLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_MasterLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_DynamicModbusMasterLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_ModbusMasterLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_PriberoMasterLineFileItemT))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public abstract class ISAI_LineFileItemT {
        
        private string pollMsIdField;
        
        private string devNrField;
        
        private string devPtNrSumField;
        
        private string devFileNrSumField;
        
        private string idField;
        
        private string crcField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string pollMsId {
            get {
                return this.pollMsIdField;
            }
            set {
                this.pollMsIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string devNr {
            get {
                return this.devNrField;
            }
            set {
                this.devNrField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string devPtNrSum {
            get {
                return this.devPtNrSumField;
            }
            set {
                this.devPtNrSumField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string devFileNrSum {
            get {
                return this.devFileNrSumField;
            }
            set {
                this.devFileNrSumField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string crc {
            get {
                return this.crcField;
            }
            set {
                this.crcField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_SnmpLineFileItemT : ISAI_LineFileItemT {
        
        private ISAI_SnmpAgentDeviceFileItemT agField;
        
        private ISAI_SnmpTrapFileItemT[] trapField;
        
        private ISAI_SnmpRecipientDeviceFileItemT[] recField;
        
        private string trapNrField;
        
        private string trapPNrField;
        
        private string prComIdField;
        
        private string pubComIdField;
        
        private string cmdTryIdField;
        
        private string detSIdField;
        
        private string loopsIdField;
        
        private string addrIdField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_SnmpAgentDeviceFileItemT ag {
            get {
                return this.agField;
            }
            set {
                this.agField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("trap", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_SnmpTrapFileItemT[] trap {
            get {
                return this.trapField;
            }
            set {
                this.trapField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("rec", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_SnmpRecipientDeviceFileItemT[] rec {
            get {
                return this.recField;
            }
            set {
                this.recField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string trapNr {
            get {
                return this.trapNrField;
            }
            set {
                this.trapNrField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string trapPNr {
            get {
                return this.trapPNrField;
            }
            set {
                this.trapPNrField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string prComId {
            get {
                return this.prComIdField;
            }
            set {
                this.prComIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string pubComId {
            get {
                return this.pubComIdField;
            }
            set {
                this.pubComIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string cmdTryId {
            get {
                return this.cmdTryIdField;
            }
            set {
                this.cmdTryIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string detSId {
            get {
                return this.detSIdField;
            }
            set {
                this.detSIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string loopsId {
            get {
                return this.loopsIdField;
            }
            set {
                this.loopsIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string addrId {
            get {
                return this.addrIdField;
            }
            set {
                this.addrIdField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_BacnetLineFileItemT : ISAI_LineFileItemT {
        
        private ISAI_BacnetServerDeviceFileItemT srvField;
        
        private ISAI_BacnetClientDeviceFileItemT[] cliField;
        
        private string cmdTryIdField;
        
        private string detSIdField;
        
        private string loopMsIdField;
        
        private string loopsIdField;
        
        private string addrIdField;
        
        private string maxDevsIdField;
        
        private string maxPktsIdField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_BacnetServerDeviceFileItemT srv {
            get {
                return this.srvField;
            }
            set {
                this.srvField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("cli", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_BacnetClientDeviceFileItemT[] cli {
            get {
                return this.cliField;
            }
            set {
                this.cliField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string cmdTryId {
            get {
                return this.cmdTryIdField;
            }
            set {
                this.cmdTryIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string detSId {
            get {
                return this.detSIdField;
            }
            set {
                this.detSIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string loopMsId {
            get {
                return this.loopMsIdField;
            }
            set {
                this.loopMsIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string loopsId {
            get {
                return this.loopsIdField;
            }
            set {
                this.loopsIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string addrId {
            get {
                return this.addrIdField;
            }
            set {
                this.addrIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string maxDevsId {
            get {
                return this.maxDevsIdField;
            }
            set {
                this.maxDevsIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string maxPktsId {
            get {
                return this.maxPktsIdField;
            }
            set {
                this.maxPktsIdField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_AddressedSlaveLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_UnaddressedSlaveLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_OpcuaSlaveLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_MoplSlaveLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_DynamicModbusSlaveLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_ModbusSlaveLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_PriberoSlaveLineFileItemT))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public abstract class ISAI_SlaveLineFileItemT : ISAI_LineFileItemT {
        
        private string addrIdField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string addrId {
            get {
                return this.addrIdField;
            }
            set {
                this.addrIdField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_OpcuaSlaveLineFileItemT : ISAI_UnaddressedSlaveLineFileItemT {
        
        private ISAI_OpcuaSlaveDeviceFileItemT[] devField;
        
        private string manNameIdField;
        
        private string prodNameIdField;
        
        private string prodUriIdField;
        
        private string appUriField;
        
        private string maxNodesField;
        
        private string maxVarsField;
        
        private string maxVarTypesField;
        
        private string maxRefsField;
        
        private string maxStrsField;
        
        private string strTotSizField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("dev", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_OpcuaSlaveDeviceFileItemT[] dev {
            get {
                return this.devField;
            }
            set {
                this.devField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string manNameId {
            get {
                return this.manNameIdField;
            }
            set {
                this.manNameIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string prodNameId {
            get {
                return this.prodNameIdField;
            }
            set {
                this.prodNameIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string prodUriId {
            get {
                return this.prodUriIdField;
            }
            set {
                this.prodUriIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string appUri {
            get {
                return this.appUriField;
            }
            set {
                this.appUriField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string maxNodes {
            get {
                return this.maxNodesField;
            }
            set {
                this.maxNodesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string maxVars {
            get {
                return this.maxVarsField;
            }
            set {
                this.maxVarsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string maxVarTypes {
            get {
                return this.maxVarTypesField;
            }
            set {
                this.maxVarTypesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string maxRefs {
            get {
                return this.maxRefsField;
            }
            set {
                this.maxRefsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string maxStrs {
            get {
                return this.maxStrsField;
            }
            set {
                this.maxStrsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string strTotSiz {
            get {
                return this.strTotSizField;
            }
            set {
                this.strTotSizField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_MoplSlaveLineFileItemT : ISAI_UnaddressedSlaveLineFileItemT {
        
        private ISAI_MoplSlaveDeviceFileItemT[] devField;
        
        private IsaiBoolT isDisplField;
        
        private bool isDisplFieldSpecified;
        
        private IsaiBoolT noEchoMFTField;
        
        private bool noEchoMFTFieldSpecified;
        
        private string upgFileNumField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("dev", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_MoplSlaveDeviceFileItemT[] dev {
            get {
                return this.devField;
            }
            set {
                this.devField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public IsaiBoolT isDispl {
            get {
                return this.isDisplField;
            }
            set {
                this.isDisplField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isDisplSpecified {
            get {
                return this.isDisplFieldSpecified;
            }
            set {
                this.isDisplFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public IsaiBoolT noEchoMFT {
            get {
                return this.noEchoMFTField;
            }
            set {
                this.noEchoMFTField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool noEchoMFTSpecified {
            get {
                return this.noEchoMFTFieldSpecified;
            }
            set {
                this.noEchoMFTFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string upgFileNum {
            get {
                return this.upgFileNumField;
            }
            set {
                this.upgFileNumField = value;
            }
        }
    }
}
#pragma warning restore 1591
