using System.Xml.Serialization;

namespace File2CFHelper.LowLevel.File2CF
{
	/// <summary>
	/// Class File2CF - Root class of File 2CF Structure
	/// </summary>
	[XmlRoot("FILE_2CF", IsNullable = false)]
	public class File2CF
	{
		[XmlElement(IsNullable = false)]
		public Header HEADER;

		/// <summary>
		/// Basic Information of Device
		/// </summary>
		[XmlElement(IsNullable = false)]
		public Device_Description DEVICE_DESCRIPTION;

		/// <summary>
		/// Device Process Segment Variable Description
		/// </summary>
		[XmlElement(IsNullable = false)]
		public Device_Information DEVICE_INFORMATION;

		/// <summary>
		/// Class that describes variables in field address space
		/// </summary>
		[XmlElement(IsNullable = false)]
		public Variable_Description VARIABLES_DESCRIPTION;

		[XmlElement(IsNullable = false)]
		public SV_Information SV_INFORMATION;

		/// <summary>
		/// Class that describes variables in serial address space
		/// </summary>
		[XmlArray("SV_VARIABLES")]
		public SV_VARIABLE[] SV_VARIABLES;

		/// <summary>
		/// Class that describes variables in serial extended address space extended
		/// </summary>
		[XmlArray("SV_EXTENDED_PORTS")]
		public SV_EXTENDED_PORT[] SV_EXTENDED_PORTS;

		/// <summary>
		/// Class that describes configurations of LonWorks objects
		/// </summary>
		[XmlElement(IsNullable = false)]
		public LON_Section LON_SECTION;

		/// <summary>
		/// Class that describes configurations of BACnet objects
		/// </summary>
		[XmlElement(IsNullable = false)]
		public BACNET_Section BACNET_SECTION;

		/// <summary>
		/// Class that describes configurations of E2prom variables
		/// </summary>
		[XmlElement(IsNullable = false)]
		public E2PROM_Key_Variables E2PROM_KEY_SECTION;

		/// <summary>
		/// Class that describes configurations of Variable rules (C_CODE)
		/// </summary>
		[XmlElement(IsNullable = false)]
		public Rules_Variable VARIABLE_RULES;

		/// <summary>
		/// Class that describes checksum used to verify consistence of file
		/// </summary>
		[XmlElement(IsNullable = false)]
		public E2PROM_Information E2PROM_INFORMATION;

		/// <summary>
		/// Class that describes configuration on File Txt variables
		/// </summary>
		[XmlElement(IsNullable = false)]
		public File_Txt_Variables FILE_TXT_SECTION;

		[XmlElement(IsNullable = false)]
		public File_Txt_Information FILE_TXT_INFORMATION;

		public bool Filled = false;
	}

	public class Header
	{
		/// <summary>
		/// Version of file.
		/// </summary>
		[XmlAttribute]
		public string SCHEMA_VERSION;

		/// <summary>
		/// Name of file generator.
		/// </summary>
		[XmlAttribute]
		public string GENERATOR;

		/// <summary>
		/// Date of generation of file.
		/// </summary>
		[XmlAttribute]
		public string GENERATION_DATE;
	}
}

namespace File2CFHelper.LowLevel.File2CF
{
	public class Device_Description
	{
		/// <summary>
		/// Device Hardware Name: it has to be like the name of the folder, that is the files are into
		/// </summary>
		[XmlAttribute]
		public string HW_TYPE;

		/// <summary>
		/// LITTLE for Little Endian device, BIG for Big Endian device
		/// </summary>
		[XmlAttribute]
		public string LITTLE_BIG_ENDIAN_CONVENTION;

		/// <summary>
		/// Device Boot Release
		/// </summary>
		[XmlAttribute]
		public string BOOT_VERSION;

		/// <summary>
		/// Device Bios release
		/// </summary>
		[XmlAttribute]
		public string BIOS_VERSION;

		/// <summary>
		/// Device Firmware Realease
		/// </summary>
		[XmlAttribute]
		public string FW_VERSION;

		/// <summary>
		/// Device Database Release
		/// </summary>
		[XmlAttribute]
		public string DB_VERSION;

		[XmlAttribute("PRJ_NAME")]
		public string ProjectName = string.Empty;

		[XmlAttribute("PRJ_VERSION")]
		public string ProjectVersion = string.Empty;

		[XmlAttribute("PRJ_GUID")]
		public string ProjectGuid = string.Empty;

		[XmlAttribute("TOOL_VERSION")]
		public string ToolVersion = string.Empty;
	}
}

namespace File2CFHelper.LowLevel.File2CF
{
	public class Device_Information
	{
		/// <summary>
		/// Watchdog information:"0" not used "1" used; if used, we must set watchdog data (value and delay)
		/// </summary>
		[XmlAttribute]
		public string WATCHDOG_POSITION = "0";

		[XmlAttribute]
		public string WATCHDOG_VALUE = "";

		[XmlAttribute]
		public string WATCHDOG_DELAY = "";

		/// <summary>
		/// Test Position: Address to write in order to refresh Test Variables if they are on HW Device
		/// </summary>
		[XmlAttribute]
		public string TEST_POSITION = "";

		/// <summary>
		/// Value to write in Address TEST_POSITION on first writing refresh
		/// </summary>
		[XmlAttribute]
		public string TEST_REFRESH_1 = "";

		/// <summary>
		/// Value to write in Address TEST_POSITION on second writing refresh
		/// </summary>
		[XmlAttribute]
		public string TEST_REFRESH_2 = "";

		/// <summary>
		/// Writing time in ms
		/// </summary>
		[XmlAttribute]
		public string WRITING_TIME = "";

		[XmlAttribute]
		public string RAM_BASE_OFFSET = "";

		[XmlAttribute]
		public string EEP_COMMAND_ADDR = "";

		[XmlAttribute]
		public string EEP_COMMAND_VALUE = "";

		[XmlAttribute]
		public string EEP_COMMAND_RESULT_ADDR = "";

		[XmlAttribute]
		public string EEP_COMMAND_RESULT_MASK = "";

		[XmlAttribute]
		public string EEP_COMMAND_RESULT_VALUE = "";

		/// <summary>
		/// Class that describes Device Process Segment
		/// </summary>
		[XmlArray("SECTIONS")]
		public SECTION[] SECTIONS;
	}

	public class SECTION
	{
		/// <summary>
		/// Section Identifier number (Process Segment ID usually)
		/// </summary>
		[XmlAttribute]
		public int ID;

		/// <summary>
		/// Start Parameters Address of variables
		/// </summary>
		[XmlAttribute]
		public int START_PARAMETERS_ADDRESS;

		/// <summary>
		/// Length of Parameter Section in Bytes
		/// </summary>
		[XmlAttribute]
		public int PARAMETERS_LENGTH;
	}
}

namespace File2CFHelper.LowLevel.File2CF
{
	public class Variable_Description
	{
		[XmlArray("CONFIGURATIONS")]
		public CONFIGURATION[] CONFIGURATIONS;
	}
}

namespace File2CFHelper.LowLevel.File2CF
{
	public class SV_Information
	{
		/// <summary>
		/// Hardware ID of device SV version
		/// </summary>
		[XmlAttribute]
		public int HW_ID;

		/// <summary>
		/// SW version of device SV version
		/// </summary>
		[XmlAttribute]
		public string SOFTWARE_VERSION = "";

		/// <summary>
		/// OEM ID of device SV version
		/// </summary>
		[XmlAttribute]
		public int OEM_ID;
	}

	public class LON_Section
	{
		/// <summary>
		/// 0 int eeprom, 1 int FLASH, 2 T/P
		/// </summary>
		[XmlAttribute]
		public string DRIVER_TYPE;

		/// <summary>
		/// UCPM value for board ID
		/// </summary>
		[XmlAttribute]
		public int BOOT_ID;

		[XmlAttribute]
		public int FLASH_SIGNATURE;

		/// <summary>
		/// SPID used by DC/PC (to verify compatibility of driver)
		/// </summary>
		[XmlAttribute]
		public string SPID;

		[XmlAttribute]
		public string NODE_SD_STRING;

		/// <summary>
		/// custom or 3150 or 5000
		/// </summary>
		[XmlAttribute]
		public string NEURON_TYPE = "3150";

		/// <summary>
		/// 15: external, 12: internal
		/// </summary>
		[XmlAttribute]
		public int SYSTEM_IMAGE = 12;

		[XmlArray("LON_VARIABLES")]
		public LON_VARIABLE[] LON_VARIABLES;
	}
}

namespace File2CFHelper.LowLevel.File2CF
{
	public class BACNET_Section
	{
		[XmlArray("BACNET_VARIABLES")]
		public BACNET_VARIABLE[] BACNET_VARIABLES;
	}
}

namespace File2CFHelper.LowLevel.File2CF
{
	public class E2PROM_Key_Variables
	{
		[XmlArray("CONFIGURATIONS")]
		public CONFIGURATION[] CONFIGURATIONS;
	}
}

namespace File2CFHelper.LowLevel.File2CF
{
	public class File_Txt_Variables
	{
		[XmlArray("CONFIGURATIONS")]
		public CONFIGURATION[] CONFIGURATIONS;
	}

	public class SV_VARIABLE
	{
		[XmlAttribute]
		public string VAR_MNEMONIC_NAME;

		[XmlAttribute]
		public byte VAR_DIMENSION;

		[XmlAttribute]
		public byte VAR_LENGTH;

		[XmlAttribute]
		public byte VAR_BIT_POSITION;

		[XmlAttribute]
		public int VAR_INDEX;

		[XmlAttribute]
		public int VAR_INDEX_WRITE;

		[XmlAttribute]
		public byte VAR_TYPE;

		[XmlAttribute]
		public byte VAR_RW;

		[XmlAttribute]
		public byte SIGNED_UNSIGNED;

		/// <summary>
		/// Name of variable that defines the Minimum value
		/// </summary>
		[XmlAttribute]
		public string VAR_MIN_RIF_NAME = "";

		/// <summary>
		/// Name of variable that defines the Maximum value
		/// </summary>
		[XmlAttribute]
		public string VAR_MAX_RIF_NAME = "";

		[XmlAttribute]
		public int VAR_MIN;

		[XmlAttribute]
		public int VAR_MAX;

		[XmlAttribute]
		public int VAR_DEFAULT_VALUE;

		[XmlAttribute]
		public string VAR_VIS_FORMAT;

		/// <summary>
		/// NONE(0), TEXT(1), CONFIGURABLE(2), VARIABLE(3), VIRTUAL(4)
		/// </summary>
		[XmlAttribute]
		public string VAR_VISIBILITY = "NONE";

		[XmlAttribute]
		public byte VAR_FIELD_FORMAT;

		[XmlAttribute]
		public string LANGUAGE_DESCRIPTION_KEY;

		[XmlAttribute]
		public int VAR_CATEGORY;

		[XmlAttribute]
		public int VAR_PRIORITY;

		/// <summary>
		/// Index of measure unit (only at low level)
		/// </summary>
		[XmlAttribute]
		public int VAR_UNIT;

		[XmlAttribute]
		public int VAR_RELAY;

		[XmlAttribute]
		public int VAR_HISTORY;

		[XmlAttribute]
		public int VAR_HISTORY_DEPTH;

		[XmlAttribute]
		public int VAR_HISTORY_FREQUENCY;

		[XmlAttribute]
		public int VAR_HISTORY_VARIATION;

		[XmlAttribute]
		public int VAR_HACCP;

		[XmlArray("SV_VARIABLES")]
		public SV_VARIABLE[] SV_VARIABLES;

		[XmlAttribute]
		public string CUSTOMCAT;

		[XmlAttribute]
		public string CUSTOMUNIT;
	}

	public class SV_EXTENDED_PORT
	{
		[XmlAttribute]
		public int ID;

		[XmlAttribute]
		public string CRC = string.Empty;

		[XmlArray("SV_VARIABLES")]
		public SV_VARIABLE[] SV_VARIABLES;
	}

	public class LON_VARIABLE
	{
		/// <summary>
		/// Variable Index (PRIBERO Code)
		/// </summary>
		[XmlAttribute]
		public int PRIBERO_INDEX;

		/// <summary>
		/// BOOL_SIGNED, SIGNED, UNSIGNED, ENUM, DATE, FLOAT, RPM100, HOUR, CHAR_STRING, TIME, X100_SIGNED, X100_UNSIGNED, FLAT_UINT_SLOT1, BIT_VALUE, RPM, DIN_MIN, DIN_S, HSB
		/// </summary>
		[XmlAttribute]
		public string PRIBERO_TYPE;

		/// <summary>
		/// Read/Write guarantee
		/// </summary>
		[XmlAttribute]
		public int PRIBERO_RW = 3;

		/// <summary>
		/// Measure unit index of variable
		/// </summary>
		[XmlAttribute]
		public int MEASUREMENT_UNIT;

		[XmlAttribute]
		public int PRIBERO_CONVERSION_FACTOR = 1;

		/// <summary>
		/// LON Object Description
		/// </summary>
		[XmlAttribute]
		public string LON_DESCRIPTION;

		[XmlAttribute]
		public string LANGUAGE_DESCRIPTION_KEY = "";

		[XmlAttribute]
		public string NV_DIRECTION;

		[XmlAttribute]
		public string NV_NAME;

		[XmlAttribute]
		public int NV_TYPE;

		[XmlAttribute]
		public int NV_VIR_DIG_BIT_INDEX;

		[XmlAttribute]
		public string NV_VIR_DIG_NAME;

		[XmlAttribute]
		public string SYMBOLIC_NAME;
	}

	public class BACNET_VARIABLE
	{
		/// <summary>
		/// Name in Pribero Source
		/// </summary>
		[XmlAttribute]
		public string REAL_NAME;

		[XmlAttribute]
		public string OBJECT_TYPE;

		[XmlAttribute]
		public int OBJECT_INSTANCE;

		/// <summary>
		/// Object name in BACnet Device if OEM choice to change name
		/// </summary>
		[XmlAttribute]
		public string OBJECT_NAME;

		[XmlAttribute]
		public string OBJECT_DESCRIPTION;

		[XmlAttribute]
		public int UNITS;

		/// <summary>
		/// 0(null) 1(Subscribed), 2(Published), 3(Read/Write)
		/// </summary>
		[XmlAttribute]
		public int COMMUNICATION_DIRECTION;

		[XmlAttribute]
		public string COV_INCREMENT;
	}

	/// <summary>
	/// Class that define informations on Variables
	/// </summary>
	public class CONFIGURATION
	{
		[XmlAttribute]
		public string NAME;

		[XmlArray("CATEGORIES")]
		public CATEGORY[] CATEGORIES;

		[XmlAttribute]
		public int SIZE = 256;
	}

	public class CATEGORY
	{
		[XmlAttribute]
		public string NAME;

		[XmlArray("VARIABLES")]
		public VARIABLE[] VARIABLES;

		[XmlAttribute]
		public string LANGUAGE_KEY = "";
	}

	public class VARIABLE
	{
		/// <summary>
		/// Always Required
		/// </summary>
		[XmlAttribute]
		public string VAR_MNEMONIC_NAME;

		/// <summary>
		/// Always Required
		/// </summary>
		[XmlAttribute]
		public byte VAR_DIMENSION;

		/// <summary>
		/// Always Required
		/// </summary>
		[XmlAttribute]
		public byte VAR_LENGTH;

		/// <summary>
		/// Always Required
		/// </summary>
		[XmlAttribute]
		public byte VAR_BIT_POSITION;

		/// <summary>
		/// Default: -1 (Not Used) - Address Variable in E2Prom/Flash
		/// </summary>
		[XmlAttribute]
		public int VAR_ADDRESS = -1;

		[XmlAttribute]
		public string VAR_ITEMS = "0";

		[XmlAttribute]
		public string VAR_ITEMS_BASES = "0";

		/// <summary>
		/// Always Required
		/// </summary>
		[XmlAttribute]
		public byte VAR_TYPE;

		[XmlAttribute]
		public string VAR_MIN_RIF_NAME = "";

		[XmlAttribute]
		public string VAR_MAX_RIF_NAME = "";

		/// <summary>
		/// Always Required (Read all in the same way to set Bounds)
		/// </summary>
		[XmlAttribute]
		public byte VAR_RW;

		/// <summary>
		/// Always Required
		/// </summary>
		[XmlAttribute]
		public byte ACCESS_LEVEL;

		/// <summary>
		/// Always Required
		/// </summary>
		[XmlAttribute]
		public byte SIGNED_UNSIGNED;

		/// <summary>
		/// Requested only if Visibiliy Type is VARIABLE or VIRTUAL
		/// </summary>
		[XmlAttribute]
		public string VAR_VIS_FORMAT = "";

		/// <summary>
		/// Required only if Data type is NUMBER or ENUM
		/// </summary>
		[XmlAttribute]
		public double VAR_MIN;

		[XmlAttribute]
		public double VAR_MAX;

		/// <summary>
		/// Always Required
		/// NONE(0), TEXT(1), CONFIGURABLE(2), VARIABLE(3), VIRTUAL(4), PRE-SET(5)
		/// </summary>
		[XmlAttribute]
		public string VARIABLE_DESCRIPTION = "";

		[XmlAttribute]
		public string LANGUAGE_DESCRIPTION_KEY = "";

		/// <summary>
		/// Always Required
		/// FORMAT_NOT_DISPLAYED(0), FORMAT_VS_EXTERNAL(1), FORMAT_CASO_SINGOLO(2), FORMAT_MULTI_PLACE(3), FORMAT_HI_LIM(4)
		/// </summary>
		[XmlAttribute]
		public byte VAR_FIELD_FORMAT;

		/// <summary>
		/// Always Required
		/// Not used for Ram Variables
		/// </summary>
		[XmlAttribute]
		public byte VAR_VOLATILE;

		/// <summary>
		/// Associated to Address (default: Not Used)
		/// </summary>
		[XmlAttribute]
		public int VAR_VISIBILITY_ADDRESS = -1;

		/// <summary>
		/// Associated to Address (default: Not Used)
		/// </summary>
		[XmlAttribute]
		public int VAR_UPLOADABILITY_ADDRESS = -1;

		/// <summary>
		/// Associated to Address (default: Not Used)
		/// </summary>
		[XmlAttribute]
		public int VAR_BOOT_VISIBILITY_ADDRESS = -1;

		/// <summary>
		/// Always Required
		/// </summary>
		[XmlAttribute]
		public double VAR_DEFAULT_VALUE;

		/// <summary>
		/// Always Required
		/// </summary>
		[XmlAttribute]
		public int VAR_ORDER;

		[XmlAttribute]
		public int VAR_EZ_INDEX = -1;

		/// <summary>
		/// Must be 0 - Variable NOT gone to E2Prom or 1 - Variable in E2Prom
		/// </summary>
		[XmlAttribute]
		public byte VAR_VIRTUALIZATION;

		[XmlAttribute]
		public byte VAR_INPUT_OUTPUT;

		/// <summary>
		/// Default 0 - NO Alarms
		/// </summary>
		[XmlAttribute]
		public byte VAR_ALARM;

		/// <summary>
		/// Default 0 - NO Alarms
		/// </summary>
		[XmlAttribute]
		public byte VAR_ALARM_RESET;

		[XmlAttribute]
		public byte VAR_CHANNEL;

		[XmlAttribute]
		public byte VAR_FORCE;

		[XmlAttribute]
		public byte VAR_READ_SEQUENCE;

		[XmlAttribute]
		public byte VAR_WRITE_SEQUENCE;

		[XmlAttribute]
		public byte VAR_DEFAULT_VISIBILITY;

		[XmlAttribute]
		public byte VAR_DEFAULT_UPLOADABILITY;

		[XmlAttribute]
		public byte VAR_DEFAULT_BOOT_VISIBILITY;

		/// <summary>
		/// Default 0
		/// </summary>
		[XmlAttribute]
		public byte VAR_FUNCTION_TYPE;

		[XmlArray("VARIABLES")]
		public VARIABLE[] VARIABLES;

		[XmlAttribute]
		public int VAR_ACTIVE_VALUE;

		[XmlAttribute]
		public byte VAR_VISIBILITY_LENGTH;

		/// <summary>
		/// Default 0
		/// </summary>
		[XmlAttribute]
		public byte VAR_VISIBILITY_BITPOSITION;

		[XmlAttribute]
		public byte VAR_UPLOADABILITY_LENGTH;

		/// <summary>
		/// Default 0
		/// </summary>
		[XmlAttribute]
		public byte VAR_UPLOADABILITY_BITPOSITION;

		[XmlAttribute]
		public byte VAR_BOOT_VISIBILITY_LENGTH;

		/// <summary>
		/// Default 0
		/// </summary>
		[XmlAttribute]
		public byte VAR_BOOT_VISIBILITY_BITPOSITION;

		/// <summary>
		/// The section of VAR rule if Variable Rule is used (Needs VARIABLE_RULES segment) else NOT required)
		/// </summary>
		[XmlElement(IsNullable = false)]
		public Evaluate_Read_Code EVALUATE_READ_CODE;

		/// <summary>
		/// The section of VAR rule if Variable Rule is used (Needs VARIABLE_RULES segment) else NOT required
		/// </summary>
		[XmlElement(IsNullable = false)]
		public Evaluate_Write_Code EVALUATE_WRITE_CODE;

		/// <summary>
		/// The section of VAR rule if Variable Rule is used (Needs VARIABLE_RULES segment) else NOT required
		/// </summary>
		[XmlElement(IsNullable = false)]
		public Evaluate_Raw_Write_Code EVALUATE_RAW_WRITE_CODE;
	}

	public class Evaluate_Read_Code
	{
		/// <summary>
		/// Rule Identifier as defined in VARIABLE_RULES section
		/// </summary>
		[XmlAttribute]
		public string NAME;

		[XmlArray("PARAMS")]
		public PARAM[] PARAMS;
	}

	public class Evaluate_Write_Code
	{
		/// <summary>
		/// Rule Identifier as defined in VARIABLE_RULES section
		/// </summary>
		[XmlAttribute]
		public string NAME;

		[XmlArray("PARAMS")]
		public PARAM[] PARAMS;
	}

	public class Evaluate_Raw_Write_Code
	{
		/// <summary>
		/// Rule Identifier as defined in VARIABLE_RULES section
		/// </summary>
		[XmlAttribute]
		public string NAME;

		[XmlArray("PARAMS")]
		public PARAM[] PARAMS;
	}

	public class PARAM
	{
		/// <summary>
		/// Param identifier numeric string
		/// </summary>
		[XmlAttribute]
		public string NAME;

		[XmlAttribute]
		public string VALUE;
	}

	public class E2PROM_Information
	{
		[XmlArray("CHECKSUMS")]
		public CHECKSUM[] CHECKSUMS;
	}

	public class File_Txt_Information
	{
		[XmlArray("CHECKSUMS")]
		public CHECKSUM[] CHECKSUMS;
	}

	public class CHECKSUM
	{
		[XmlAttribute]
		public string ID = "";

		[XmlAttribute]
		public int START_PARAMETERS_ADDRESS;

		[XmlAttribute]
		public int PARAMETERS_LENGTH;

		[XmlAttribute]
		public int CHECKSUM_ADDRESS;

		[XmlAttribute]
		public byte CHECKSUM_LENGTH = 2;
	}

	public class Rules_Variable
	{
		[XmlArray("RULES")]
		public RULE[] RULES;
	}

	public class RULE
	{
		[XmlAttribute]
		public string NAME;

		[XmlAttribute]
		public string RETURN_TYPE;

		[XmlAttribute]
		public string CODE;

		[XmlArray("RULE_PARAMS")]
		public RULE_PARAM[] RULE_PARAMS;
	}

	public class RULE_PARAM
	{
		[XmlAttribute]
		public string ID;

		[XmlAttribute]
		public string TYPE;
	}
}
