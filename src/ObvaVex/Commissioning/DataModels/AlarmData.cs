using System.Xml.Serialization;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Stores the properties of an alarm</summary>
    public class AlarmData
    {
        /// <summary>Gets the alarm name</summary>
        [XmlAttribute] public string Name;

        /// <summary>Constructor for serialization purposes only</summary>
        public AlarmData() { }
        /// <summary>Creates a new AlarmData object</summary>
        /// <param name="name">Alarm name.</param>
        public AlarmData(string name)
        {
            Name = name;
        }
    }
}
