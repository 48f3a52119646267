using System.Xml.Serialization;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>The system error that holds the device</summary>
    public class LastSystemErrorData : SystemErrorData
    {
        /// <summary>Program unit where the error happened</summary>
        [XmlElement] public SystemErrorsPouData PouInfo;
    }
}
