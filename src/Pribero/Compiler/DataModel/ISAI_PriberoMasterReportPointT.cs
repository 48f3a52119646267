using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public class ISAI_PriberoMasterReportPointT
    {

        private string varIdField;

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
    }
}
