using System.Xml.Serialization;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Program unit where a system error happened</summary>
    public class SystemErrorsPouData
    {
        /// <summary>Program unit identifier</summary>
        [XmlAttribute] public ushort PouId;
        /// <summary>Offset in the program unit</summary>
        [XmlAttribute] public uint PouOffset;
    }
}
