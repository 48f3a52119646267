using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_SemiAutoResetAlarmFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_AutoResetAlarmFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_ManualAlarmFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_DisabledAlarmFileItemT))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public abstract class ISAI_AlarmFileItemT
    {

        private string idField;

        private ISAI_AlarmEdgeT edgeField;

        private string trgIdField;

        private string actIdField;

        private string sampId1Field;

        private string sampId2Field;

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
        public ISAI_AlarmEdgeT edge
        {
            get
            {
                return this.edgeField;
            }
            set
            {
                this.edgeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string trgId
        {
            get
            {
                return this.trgIdField;
            }
            set
            {
                this.trgIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string actId
        {
            get
            {
                return this.actIdField;
            }
            set
            {
                this.actIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string sampId1
        {
            get
            {
                return this.sampId1Field;
            }
            set
            {
                this.sampId1Field = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string sampId2
        {
            get
            {
                return this.sampId2Field;
            }
            set
            {
                this.sampId2Field = value;
            }
        }
    }
}
