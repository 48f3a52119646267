using System.Xml.Serialization;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels
{
    /// <summary>
    /// Enumeration with the possible ATVise variable categories, documented on:
    /// - https://documentation.atvise.com/atstudio150/437.core_content
    /// </summary>
    public enum VariableCategory
    {
        [XmlEnum(Name = "Digitals")]
        Digitals = 0,
        [XmlEnum(Name = "Analogs")]
        Analogs = 1,
        [XmlEnum(Name = "Integers")]
        Integers = 2,
        [XmlEnum(Name = "Alarms")]
        Alarms = 3,
    }
}
