using System;
using System.Xml.Serialization;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Application information
    /// </summary>
    public class ApplicationInfo
    {
        /// <summary>
        /// Application name
        /// </summary>
        [XmlAttribute("N")]
        public string Name;

        /// <summary>
        /// Application guid
        /// </summary>
        [XmlAttribute("G")]
        public Guid Guid;

        /// <summary>
        /// Bit to bit crc
        /// </summary>
        [XmlAttribute("C")]
        public uint Crc;

        /// <summary>
        /// Crc, that is calculated with commissioning values, but only for FUB sections
        /// </summary>
        [XmlAttribute("CC")]
        [System.ComponentModel.DefaultValue(0)]
        public uint CommissioningCrc;

        /// <summary>
        /// Application version
        /// </summary>
        [XmlAttribute("V")]
        public string Version;

        /// <summary>
        /// Firmware version
        /// </summary>
        [XmlAttribute("FW")]
        public string FirmwareVersion;

        /// <summary>
        /// Bootloader version
        /// </summary>
        [XmlAttribute("BT")]
        public string BootloaderVersion;

        /// <summary>
        /// Indicates that the create parameters from this app can be updated to the workspace
        /// </summary>
        [XmlAttribute("UW")]
        [System.ComponentModel.DefaultValue(false)]
        public bool CanUpdateWorkspace;
    }
}
