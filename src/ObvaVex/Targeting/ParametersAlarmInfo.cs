using System;
using System.Xml.Serialization;

namespace ObvaVex.Targeting
{
    public class ParametersAlarmInfo
    {
        #region Properties

        [XmlAttribute("N")]
        public String Name { get; set; }

        #endregion
    }
}
