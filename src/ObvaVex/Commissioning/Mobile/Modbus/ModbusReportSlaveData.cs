using ObvaVex.Commissioning.Mobile.Utils;
using ObvaVex.Modbus.Data;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Text;

namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public class ModbusReportSlaveData: IModbusMessageDataCollection
    {
        public const int MIN_LENGTH = 21;


        public byte[] NetworkBytes { get; }

        public byte ByteCount => (byte)NetworkBytes.Length;

        public byte SlaveID => NetworkBytes[0];
        public byte RunIndicator => NetworkBytes[1];
        public ushort MachineType => NetworkBytes.ToUInt16(2);
        public ushort FWRelease => NetworkBytes.ToUInt16(4);
        public ushort HWCode => NetworkBytes.ToUInt16(6);
        public ushort ProtocolCap => NetworkBytes.ToUInt16(8);
        public byte RegMaxRead => NetworkBytes[10];
        public ushort CoilMaxRead => NetworkBytes.ToUInt16(11);
        public ushort OptionCode => NetworkBytes.ToUInt16(13);
        public byte ExportCode => NetworkBytes[15];
        public byte ApplicationRelease => NetworkBytes[16];
        public ushort ApplicationCode => NetworkBytes.ToUInt16(17);
        public ushort CustomerCode => NetworkBytes.ToUInt16(19);

        /// <summary>
        /// The application family and program key, as hex digits: with no serial number, the two make the one of an ACU or BCU
        /// (taken as the application and customer codes).
        /// </summary>
        public string APMFamilyCode => ApplicationCode.ToString("X4");
        public string APMProgKey => CustomerCode.ToString("X4");


        public List<OptionalSection> OptionalSections { get; }

        /// <summary>
        /// Create a new report, parsing given bytes
        /// </summary>
        /// <param name="bytes"></param>
        public ModbusReportSlaveData(byte[] bytes)
        {
            NetworkBytes = bytes;
            OptionalSections = new List<OptionalSection>();

            if (ByteCount <= MIN_LENGTH)
                return;

            // Check if is a PJE v2_Boot message
            if (ByteCount == 73)
            {
                OptionalSections.Add(new LegacyPJBootOptionalSection(NetworkBytes.Slice(MIN_LENGTH, 52)));
                return;
            }
            
            // Check if is a PJE v2_Firmware message
            if (ByteCount == 121)
            {
                OptionalSections.Add(new LegacyPJFirmwareOptionalSection(NetworkBytes.Slice(MIN_LENGTH, 100)));
                return;
            }

            // If length is less then minimum, there are no optional sections
            if (ByteCount < 32)
                return;

            // Add v3 standard
            OptionalSections.Add(new StandardOptionalSection(NetworkBytes.Slice(MIN_LENGTH, 11)));

            // For each optional section, add apropiate type
            int pos = 32;
            while (pos < NetworkBytes.Length-3)
            {
                byte length = NetworkBytes[pos];
                byte type = NetworkBytes[pos + 1];

                // Check if length is valid
                if (pos + length > ByteCount)
                {
                    OptionalSections.Clear();
                    return;
                }

                // Stop processing data if the section has no length
                if (length == 0)
                    return;

                switch (type)
                {
                    case 1: // APPLICA
                        OptionalSections.Add(new ApplicaOptionalSection(NetworkBytes.Slice(pos, length)));
                        break;

                    case 2: // ACU/BCU
                        OptionalSections.Add(new AcuBcuOptionalSection(NetworkBytes.Slice(pos, length)));
                        break;

                    case 3: // CPC/CO
                        OptionalSections.Add(new CpcoOptionalSection(NetworkBytes.Slice(pos, length)));
                        break;

                    case 4: // PCO
                        OptionalSections.Add(new PcoOptionalSection(NetworkBytes.Slice(pos, length)));
                        break;

                    default:
                        // Section exists, but type is not handled by this library
                        // Stop processing data if the section has no length
                        if (length == 0)
                            return;
                        break;
                }

                pos += length;
            }
        }  
    }


    /// <summary>
    /// Base abstract class for a report optional section
    /// </summary>
    public abstract class OptionalSection
    {
        public abstract OptionalSectionType SectionType { get; }

        /// <summary>
        /// Gets the lenght of the section in the raw payload
        /// </summary>
        public virtual byte Lenght => Payload[0];

        /// <summary>
        /// Gets the type of the section in the raw payload
        /// </summary>
        public virtual byte Type => Payload[1];

        /// <summary>
        /// Gets the version of the section in the raw payload
        /// </summary>
        public virtual byte Version => Payload[2];

        /// <summary>
        /// Gets the full payload
        /// </summary>
        public byte[] Payload { get; }

        public OptionalSection(byte[] data)
        {
            Payload = data;
        }
    }



    /// <summary>
    /// Boot section (length 52)
    ///  This version of the section is used by J1 and J2 pCO couple.
    /// </summary>
    public class LegacyPJBootOptionalSection : OptionalSection
    {
        public override byte Lenght => (byte)(Payload?.Length??0);
        public override byte Type => 0;
        public override byte Version => 1;
        public override OptionalSectionType SectionType => OptionalSectionType.v2_Legacy_PJ_Boot;
        


        /// <summary>
        /// Hardware (PCO) description (Offset 3; 14 bytes)
        /// </summary>
        public string HwDescription => Encoding.UTF8.GetString(Payload, 0, 14).Trim('\0', ' ');

        /// <summary>
        /// Development tool firmware version used for project compilation (Offset 17; 2 bytes)
        /// </summary>
        public ushort DevelopmentToolVersion => Payload.ToUInt16(14);

        /// <summary>
        /// Project release  (Offset 19; 4 bytes)
        /// </summary>
        public byte[] ProjectRelease => Payload.Slice(16, 4);

        /// <summary>
        /// Project name (Offset 23; 20 bytes)
        /// </summary>
        public string ProjectName => Encoding.UTF8.GetString(Payload.Slice(20, 20)).Trim('\0', ' ');

        /// <summary>
        /// UUID version 1 (based on timestamp and MAC address) (Offset 43; 8 bytes)
        /// </summary>
        public ulong UUIDPribero => Payload.ToUInt64(40);

        /// <summary>
        /// CRC of the firmware application and recipes (Offset 51; 2 bytes)
        /// </summary>
        public ushort AppRecipesCRC => Payload.ToUInt16(48);

        /// <summary>
        /// Layout ID (Offset 53; 2 bytes)
        /// </summary>
        public ushort LayoutID => Payload.ToUInt16(50);

        


        public LegacyPJBootOptionalSection(byte[] data) : base(data)
        {
        }

    }

    /// <summary>
    /// Firmware Section (length 100)
    /// This version of the section is used by J1 and J2 pCO couple.
    /// </summary>
    public class LegacyPJFirmwareOptionalSection : LegacyPJBootOptionalSection
    {
        public override OptionalSectionType SectionType => OptionalSectionType.v2_Legacy_PJ_Firmware;


        /// <summary>
        /// The OEM UUID (Offset 55; 16 bytes)
        /// </summary>
        public Guid OemID => new Guid(Payload.Slice(52, 16));

        /// <summary>
        /// Machine code  (Offset 71; 16 bytes)
        /// </summary>
        public string MachineCode => Encoding.UTF8.GetString(Payload.Slice(68, 16)).Trim('\0', ' ');

        /// <summary>
        /// A value used to identify the software project and that his generated by the tool (Offset 87; 16 bytes)
        /// </summary>
        public Guid ProjectID => new Guid(Payload.Slice(84, 16));

       

        public LegacyPJFirmwareOptionalSection(byte[] data) : base(data)
        {
        }

   
    }

    /// <summary>
    /// Standard (Offset 32; 11 bytes)
    /// Contains the Standard Optional Section of the v3 communication protocol
    /// </summary>
    public class StandardOptionalSection : OptionalSection
    {
        public override byte Lenght => 11;
        public override byte Type => 0;
        public override byte Version => 1;
        public override OptionalSectionType SectionType => OptionalSectionType.v3_Standard;


        /// <summary>
        /// This reserved byte address always starts with 0x00. 
        /// If a legacy J1 or J2 couple want to detect the contents of the additional section, 
        /// they verify that this byte is zero and apply the further checks listed in section 3.5.2.2 [CBP].
        /// </summary>
        public byte BackCompatibility => Payload[0];

        /// <summary>
        /// The v3 protocol revision implemented by the board (Offset 33; 2 bytes)
        /// </summary>
        public ushort ProtocolRevision => Payload.ToUInt16(1);

        /// <summary>
        /// UUID version 1 (based on timestamp and MAC address) (Offset 35; 8 bytes)
        /// </summary>
        public ulong UUIDPribero => Payload.ToUInt64(3);


        public StandardOptionalSection(byte[] data) : base(data)
        {
        }
    }




    /// <summary>
    /// APPLICA section (Offset 43; length 50)
    /// </summary>
    public class ApplicaOptionalSection : OptionalSection
    {
        public override OptionalSectionType SectionType => OptionalSectionType.v3_Applica;


        /// <summary>
        ///  A value used to identify the software project (Offset 46; 16 bytes)
        /// </summary>
        public Guid ProjectID
        {
            get
            {
                byte[] guidBytes = Payload.Slice(3, 16);

                return new Guid
                (
                    guidBytes.ToInt32(index: 0),
                    guidBytes.ToInt16(index: 4),
                    guidBytes.ToInt16(index: 6),
                    guidBytes.Slice(8, 8)
                );
            }
        }

        /// <summary>
        /// Gets the project release as a string (Offset 62; 4 bytes)
        /// </summary>
        public string ProjectRelease => ProjectVersionHelper.ToString(Payload.Slice(19, 4));

        /// <summary>
        /// The OEM UUID (Offset 66; 16 bytes)
        /// </summary>
        public Guid OemID
        {
            get
            {
                byte[] guidBytes = Payload.Slice(23, 16);

                return new Guid
                (
                    guidBytes.ToInt32(index: 0),
                    guidBytes.ToInt16(index: 4),
                    guidBytes.ToInt16(index: 6),
                    guidBytes.Slice(8, 8)
                );
            }
        }

        /// <summary>
        /// Machine code  (Offset 82; 16 bytes)
        /// </summary>
        public string MachineCode => Encoding.UTF8.GetString(Payload.Slice(39, 16)).Trim('\0', ' ');

        /// <summary>
        /// The OemOV UUID (Offset 98; 16 bytes)
        /// </summary>
        public Guid OvOemID
        {
            get
            {
                byte[] guidBytes = Payload.Slice(55, 16);

                return new Guid
                (
                    guidBytes.ToInt32(index: 0),
                    guidBytes.ToInt16(index: 4),
                    guidBytes.ToInt16(index: 6),
                    guidBytes.Slice(8, 8)
                );
            }
        }

        /// <summary>
        /// Machine code (OV) (Offset 114; 16 bytes)
        /// </summary>
        public string OvMachineCode => Encoding.UTF8.GetString(Payload.Slice(71, 16)).Trim('\0', ' '); // 130

        /// <summary>
        /// Layout ID (Offset 130; 2 bytes)
        /// </summary>
        public ushort LayoutID => Payload.ToUInt16(87); 

        /// <summary>
        /// Layout CRC (Offset 132; 4 bytes)
        /// </summary>
        public byte[] LayoutCRC => Payload.Slice(89, 4); 

        /// <summary>
        /// Unity of Measurement Support (Offset 136; 1 byte)
        /// </summary>
        public byte UnityOfMeasurement => Payload[93]; 

        public ApplicaOptionalSection(byte[] data) : base(data)
        {
        }
    }


    /// <summary>
    /// ACU-BCU section (Offset 83; length 42)
    /// </summary>
    public class AcuBcuOptionalSection : OptionalSection
    {
        public override OptionalSectionType SectionType => OptionalSectionType.v3_ACU_BCU;


        /// <summary>
        /// Hardware Description (Offset 86; 14 bytes)
        /// </summary>
        public string HwDescription => Encoding.UTF8.GetString(Payload.Slice(3, 14)).Trim('\0', ' ');

        /// <summary>
        /// Tool version  (Offset 100; 2 bytes)
        /// </summary>
        public ushort ToolVersion => Payload.ToUInt16(17);

        /// <summary>
        /// Project Name (Offset 102; 20 bytes)
        /// </summary>
        public string ProjectName => Encoding.UTF8.GetString(Payload.Slice(19, 20)).Trim('\0', ' ');

        /// <summary>
        /// CRC (Offset 122; 2 bytes)
        /// </summary>
        public ushort AppRecipesCRC => Payload.ToUInt16(39);

        public AcuBcuOptionalSection(byte[] data) : base(data)
        {
        }

    }


    /// <summary>
    /// CPC-CO section (Offset 133; length 34)
    /// </summary>
    public class CpcoOptionalSection : OptionalSection
    {
        public override OptionalSectionType SectionType => OptionalSectionType.v3_cpCO;


        /// <summary>
        /// Tool version  (Offset 136; 2 bytes)
        /// </summary>
        public ushort ToolVersion => Payload.ToUInt16(3);

        /// <summary>
        /// Project Name (Offset 138; 20 bytes)
        /// </summary>
        public string ProjectName => Encoding.UTF8.GetString(Payload.Slice(5, 20)).Trim('\0', ' ');

        /// <summary>
        /// Configuration Name (Offset 158; 20 bytes)
        /// </summary>
        public string ConfigurationName => Encoding.UTF8.GetString(Payload.Slice(25, 20)).Trim('\0', ' ');

        /// <summary>
        /// Descriptive string of currently loaded version of CPI/GO-Level connectivity plugins(Offset 178; 8 bytes)
        /// </summary>
        public string ActivePlugins => Encoding.UTF8.GetString(Payload.Slice(45, 8)).Trim('\0', ' ');

        public CpcoOptionalSection(byte[] data) : base(data)
        {
        }

    }



    /// <summary>
    /// PCO section (Offset 167; length 32)
    /// </summary>
    public class PcoOptionalSection : OptionalSection
    {
        public override OptionalSectionType SectionType => OptionalSectionType.v3_pCO;


        /// <summary>
        /// Tool version  (Offset 170; 2 bytes)
        /// </summary>
        public ushort ToolVersion => Payload.ToUInt16(3);

        /// <summary>
        /// Project Name (Offset 172; 20 bytes)
        /// </summary>
        public string ProjectName => Encoding.UTF8.GetString(Payload.Slice(5, 20)).Trim('\0', ' ');

        /// <summary>
        /// Bios version (Offset 192; 2 bytes)
        /// </summary>
        public ushort BiosVersion => Payload.ToUInt16(25);

        /// <summary>
        /// PCO type (Offset 194; 1 byte)
        /// </summary>
        public byte PcoType => Payload[27];

        /// <summary>
        /// PCO core  (Offset 195; 1 byte)
        /// </summary>
        public byte PcoCore => Payload[28];

        /// <summary>
        /// Protocol kind (Offset 196; 1 byte)
        /// </summary>
        public byte ProtocolKind => Payload[29];

        /// <summary>
        /// Supervisior extension (Offset 197; 1 byte)
        /// </summary>
        public byte SupervisorExtension => Payload[30];

        public PcoOptionalSection(byte[] data) : base(data)
        {
        }

    }
}
