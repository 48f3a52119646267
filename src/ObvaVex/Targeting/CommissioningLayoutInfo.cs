using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace ObvaVex.Targeting
{
    public class CommissioningLayoutInfo
    {
        #region Properties

        [XmlAttribute("N")]
        public string Name { get; set; }

        [XmlAttribute("T")]
        public CommissioningLayoutType Type { get; set; }

        [XmlAttribute("C"), DefaultValue(0)]
        public uint Crc { get; set; }

        [XmlAttribute("I"), DefaultValue(0)]
        public int Id { get; set; }

        [XmlAttribute("L"), DefaultValue(0)]
        public int Length { get; set; }

        [XmlIgnore]
        public bool ParametersSpecified => Parameters != null && Parameters.Length != 0;

        [XmlArray("PS"), XmlArrayItem("P")]
        public ParameterLayoutInfo[] Parameters { get; set; } = new ParameterLayoutInfo[] { };

        [XmlAttribute("P"), DefaultValue(0)]
        public int Port { get; set; }

        [XmlAttribute("S"), DefaultValue(0)]
        public int Size { get; set; }

        #endregion

        #region Methods

        public ParameterLayoutInfo GetParameter(string name)
        {
            return Parameters.FirstOrDefault(item => string.Equals(item.Name, name, System.StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }
}
