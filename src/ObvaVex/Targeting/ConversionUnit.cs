using System.Xml.Serialization;

namespace ObvaVex.Targeting
{
    public sealed class ConversionUnit
    {
        #region Variables

        [XmlAttribute]
        public int Idx { get; set; }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string RefId { get; set; }

        [XmlIgnore]
        public bool IsUnknown { get; set; }

        [XmlAttribute]
        public string Symbol { get; set; }

        public override string ToString()
        {
            return Id + "(" + RefId + ") '" + Symbol + "'";
        }

        #endregion
    }
}
