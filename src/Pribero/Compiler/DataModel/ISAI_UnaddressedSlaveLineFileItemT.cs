using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_OpcuaSlaveLineFileItemT))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ISAI_MoplSlaveLineFileItemT))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public abstract class ISAI_UnaddressedSlaveLineFileItemT : ISAI_SlaveLineFileItemT
    {
    }
}
