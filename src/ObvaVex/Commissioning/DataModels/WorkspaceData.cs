using ObvaVex.Targeting;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Stores a workspace: parameters, layouts, languages, profiles, configurations and alarms (.spark)</summary>
    [XmlRoot("Workspace")] public class WorkspaceData : SecuredData<WorkspaceData>
    {
        /// <summary>Workspace name</summary>
        [XmlAttribute][DefaultValue(null)] public string Name;
        /// <summary>Application information on the project of the workspace</summary>
        [XmlElement][DefaultValue(null)] public ApplicationInfo Info;
        /// <summary>Parameters</summary>
        [XmlArray][XmlArrayItem("Parameter")] public ParameterData[] Parameters = new ParameterData[0];
        /// <summary>Memory layouts of the parameters</summary>
        [XmlArray][XmlArrayItem("Layout")] public CommissioningLayoutInfo[] Layouts = new CommissioningLayoutInfo[0];
        /// <summary>Modbus commands of the device</summary>
        [XmlElement][DefaultValue(null)] public ModbusCommandsInfo ModbusCommandsInfo;
        /// <summary>Languages</summary>
        [XmlArray][XmlArrayItem("Language")] public LanguageData[] Languages = new LanguageData[0];
        /// <summary>Profiles</summary>
        [XmlArray][XmlArrayItem("Profile")] public ProfileData[] Profiles = new ProfileData[0];
        /// <summary>Configurations</summary>
        [XmlArray][XmlArrayItem("Configuration")] public ConfigurationData[] Configurations = new ConfigurationData[0];
        /// <summary>Alarms</summary>
        [XmlArray][XmlArrayItem("Alarm")] public AlarmData[] Alarms = new AlarmData[0];
        /// <summary>Active alarms</summary>
        [XmlArray][XmlArrayItem("AlarmActive")] public AlarmActiveData[] AlarmsActive = new AlarmActiveData[0];
    }
}
