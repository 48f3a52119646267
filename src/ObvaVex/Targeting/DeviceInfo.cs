using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ObvaVex.Targeting
{
    public class DeviceInfo : IEquatable<DeviceInfo>
    {
        [XmlIgnore]
        public DeviceFamily Family { get; set; }

        [XmlAttribute("F"), DefaultValue((byte)0)]
        public byte FamilyInt { get { return (byte)Family; } set { Family = (DeviceFamily)value; } }

        [XmlIgnore]
        public bool LocalTimeOnly { get; set; }

        [XmlAttribute("LT"), DefaultValue(0)]
        public byte LocalTimeOnlyInt { get { return (byte)(LocalTimeOnly ? 1 : 0); } set { LocalTimeOnly = value == 1; } }

        [XmlIgnore]
        public bool ModbusCommandsInfoSpecified => !ModbusCommands.Equals(ModbusCommandsInfo.Default);

        [XmlElement("M")]
        public ModbusCommandsInfo ModbusCommands { get; set; } = new ModbusCommandsInfo();

        public static DeviceInfo Default { get; } = new DeviceInfo();

        public override bool Equals(object obj)
        {
            return Equals(obj as DeviceInfo);
        }

        public override int GetHashCode()
        {
            return (Family.GetHashCode() * 397) ^ LocalTimeOnly.GetHashCode();
        }

        public bool Equals(DeviceInfo other)
        {
            if (other == null) return false;
            return
                Family == other.Family &&
                LocalTimeOnly == other.LocalTimeOnly &&
                ModbusCommands.Equals(other.ModbusCommands);
        }
    }
}
