using System.ComponentModel;
using System.Xml.Serialization;

namespace ObvaVex.Targeting
{
    public class ParameterLayoutInfo
    {
        #region Properties

        [XmlAttribute("N")]
        public string Name { get; set; }

        [XmlAttribute("K"), DefaultValue(0)]
        public int Kind { get; set; }

        [XmlIgnore]
        public SegmentKind Segment { get; set; }

        [XmlIgnore]
        public Endianness Endianness { get; set; }

        [XmlAttribute("S"), DefaultValue(0)]
        public int SegmentCode
        {
            get { return (int)Segment; }
            set { Segment = (SegmentKind)value; }
        }

        [XmlAttribute("O"), DefaultValue(0)]
        public uint Offset { get; set; }

        [XmlAttribute("D"), DefaultValue(1)]
        public int Dimension { get; set; } = 1;

        [XmlAttribute("B"), DefaultValue(0)]
        public uint Bit { get; set; }

        [XmlAttribute("I"), DefaultValue(0)]
        public int Increment { get; set; }

        [XmlAttribute("F"), DefaultValue(1d)]
        public double Factor { get; set; } = 1;

        #endregion
    }
}
