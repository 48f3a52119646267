using ObvaVex.Targeting;
using ObvaVex.Utils;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Stores the configuration of a device instance</summary>
    [XmlRoot("Configuration")] public class ConfigurationData : SecuredData<ConfigurationData>
    {
        /// <summary>Fle version</summary>
        private const string FileVersion = "1.1";
        /// <summary>Configuration name</summary>
        [XmlAttribute][DefaultValue(null)] public string Name;
        /// <summary>Configuration type</summary>
        [XmlAttribute][DefaultValue(ConfigurationType.Factory)] public ConfigurationType Type;
        /// <summary>Application information on the project used for the configuration</summary>
        [XmlElement][DefaultValue(null)] public ApplicationInfo Info;

        /// <summary>Determines if the current configuration object contains configuration parameters</summary>
        [XmlIgnore] public bool ParametersSpecified => Parameters.Length != 0;
        /// <summary>Configuration file version</summary>
        [XmlAttribute] public string Version { get => FileVersion; set { }}

        /// <summary>Stores the list of configuration parameters</summary>
        [XmlArray][XmlArrayItem("Parameter")] public ParameterData[] Parameters = new ParameterData[0];

        /// <summary>Constructor for serialization purposes only</summary>
        public ConfigurationData() { }
        /// <summary>Creates a new ConfigurationItem object</summary>
        /// <param name="name">Configuration name.</param>
        public ConfigurationData(string name)
        {
            Name = name;
        }
        
        /// <summary>Calculates the CRC for the current configuration parameters</summary>
        public uint CalculateCrC()
        {
            Crc32 crc = new Crc32();
            foreach(ParameterData parameter in Parameters)
            {
                crc.Update(parameter.Name);
                crc.Update(parameter.Value);
            }
            return crc.Value;
        }
    }
}
