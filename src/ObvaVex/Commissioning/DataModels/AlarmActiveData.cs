using System.Xml.Serialization;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Stores the data of an active alarm</summary>
    public class AlarmActiveData
    {
        /// <summary>Alarm name</summary>
        [XmlAttribute] public string Name;
        /// <summary>Alarm code</summary>
        [XmlAttribute] public string Code;

        /// <summary>Constructor for serialization purposes only</summary>
        public AlarmActiveData() { }
        /// <summary>Creates a new AlarmData object</summary>
        /// <param name="name">Alarm name.</param>
        /// <param name="code">Alarm code.</param>
        public AlarmActiveData(string name, string code)
        {
            Name = name;
            Code = code;
        }
    }
}
