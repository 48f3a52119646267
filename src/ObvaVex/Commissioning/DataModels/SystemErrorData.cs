using ObvaVex.Communication;
using System;
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>A system error logged by the device</summary>
    public class SystemErrorData
    {
        /// <summary>Time of the error</summary>
        [XmlAttribute] public DateTime Time;
        /// <summary>Error</summary>
        [XmlAttribute] public Err Error;
        /// <summary>Error code given by the device</summary>
        [XmlAttribute] public uint ErrorCode;
    }
}
