using System;
using System.Xml.Serialization;

namespace ObvaVex.Targeting
{
    public class ParametersAlarmActiveInfo
    {
        #region Properties

        [XmlAttribute("N")]
        public String Name { get; set; }

        [XmlAttribute("C")]
        public String Code { get; set; }

        #endregion

    }
}
