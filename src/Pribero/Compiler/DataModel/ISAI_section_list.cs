using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    [System.Xml.Serialization.XmlRootAttribute("isai", Namespace="http://www.pribero.com/pco_os/isai/ixml", IsNullable=false)]
    public class ISAI_section_list
    {

        private ISAI_MAIN isai_mainField;

        private ISAI_EXT isai_extField;

        private ISAI_UOM isai_uomField;

        private ISAI_IO isai_ioField;

        private ISAI_CHAN isai_chanField;

        private ISAI_LINE isai_lineField;

        private ISAI_LOG isai_logField;

        private ISAI_ALM isai_almField;

        private ISAI_SUP isai_supField;

        private CFIELD cfieldField;

        private isai_version versionField;

        private EndiannessT endField;

        private string pGUIDField;

        private string swVersField;

        private string toolVersField;

        private string swNameField;

        private string confNameField;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_MAIN isai_main
        {
            get
            {
                return this.isai_mainField;
            }
            set
            {
                this.isai_mainField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_EXT isai_ext
        {
            get
            {
                return this.isai_extField;
            }
            set
            {
                this.isai_extField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_UOM isai_uom
        {
            get
            {
                return this.isai_uomField;
            }
            set
            {
                this.isai_uomField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_IO isai_io
        {
            get
            {
                return this.isai_ioField;
            }
            set
            {
                this.isai_ioField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_CHAN isai_chan
        {
            get
            {
                return this.isai_chanField;
            }
            set
            {
                this.isai_chanField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_LINE isai_line
        {
            get
            {
                return this.isai_lineField;
            }
            set
            {
                this.isai_lineField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_LOG isai_log
        {
            get
            {
                return this.isai_logField;
            }
            set
            {
                this.isai_logField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_ALM isai_alm
        {
            get
            {
                return this.isai_almField;
            }
            set
            {
                this.isai_almField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ISAI_SUP isai_sup
        {
            get
            {
                return this.isai_supField;
            }
            set
            {
                this.isai_supField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CFIELD cfield
        {
            get
            {
                return this.cfieldField;
            }
            set
            {
                this.cfieldField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public isai_version version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public EndiannessT end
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

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string pGUID
        {
            get
            {
                return this.pGUIDField;
            }
            set
            {
                this.pGUIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string swVers
        {
            get
            {
                return this.swVersField;
            }
            set
            {
                this.swVersField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string toolVers
        {
            get
            {
                return this.toolVersField;
            }
            set
            {
                this.toolVersField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string swName
        {
            get
            {
                return this.swNameField;
            }
            set
            {
                this.swNameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string confName
        {
            get
            {
                return this.confNameField;
            }
            set
            {
                this.confNameField = value;
            }
        }
    }
}
