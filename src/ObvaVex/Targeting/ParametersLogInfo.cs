using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ObvaVex.Targeting
{
    public class ParametersLogInfo
    {
        #region Properties

        [XmlAttribute("N")]
        public String Name { get; set; }

        [XmlAttribute("O"), DefaultValue(0)]
        public int ConfigOffset { get; set; }

        [XmlAttribute("C"), DefaultValue(0)]
        public int EntriesCount { get; set; }

        [XmlAttribute("E"), DefaultValue(0)]
        public int EntriesOffset { get; set; }

        [XmlAttribute("S"), DefaultValue(0)]
        public int TotalSize { get; set; }

        #endregion
    }
}
